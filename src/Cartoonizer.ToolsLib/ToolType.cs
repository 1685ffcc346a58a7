namespace Cartoonizer.ToolsLib
{
    /// <summary>
    /// What a press and drag on the DrawingCanvas does; the names are the Tags of MainControl's tool buttons.
    /// </summary>
    public enum ToolType
    {
        Select,
        Crop
    }
}
