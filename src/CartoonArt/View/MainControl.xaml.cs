/*
 * Lets the user open a photo, run numbered cartoon effects on it through CartoonizeHelper, and
 * then save, print, export as SVG or share the result. Opening a photo scales it on a background
 * task into a working PNG and a canvas copy, then sets lastOpened and lastApply on the UI thread.
 * Each effect copies lastApply to a fresh temp file and runs CartoonizeImage on a worker task,
 * while a second task polls progress until Completed turns true. The UI thread then shows the
 * result and, beneath the canvas, the original scaled to the result's size. Shared state sits in
 * static fields (MainFolder, _origResized, the once-only executables copy) and in the instance
 * fields lastApply and lastOpened; a photo must be opened before an effect runs, since ApplyEffect
 * copies lastApply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Silverwiz.Expander;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using Size = System.Drawing.Size;
namespace CartoonArt.View
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl :UserControl
    {
        /// <summary>
        /// The HD Conversion Value Constant
        /// </summary>
        public static int Conversion_Value = 4500;
        /// <summary>
        /// The Effect Folders Names Constant
        /// </summary>
        public static int nombre_effects = 34;
        /// <summary>
        /// The Splatter Folders Names Constant
        /// </summary>
        public static int nombre_splatters = 405;
        /// <summary>
        /// The Mask Folder Name Constant
        /// </summary>
        public static int nombre_mask = 414;
        /// <summary>
        ///Defines FHD conversion
        /// </summary>
        public static string HD_Conversion_Value = string.Empty;
        /// <summary>
        /// The Original Image Path
        /// </summary>
        public static string OriginalImage = string.Empty;

        /// <summary>
        /// Path of the image the next effect starts from. It is the working copy of the opened
        /// photo, or a PNG of the flattened canvas written by Button_Click_3, Button_Click_4 or the
        /// SVG export. ApplyEffect copies it, and also scales it into the original layer.
        /// </summary>
        private string lastApply = string.Empty;
        /// <summary>
        /// Working-copy path, set on the UI thread once an opened photo appears. It stays null
        /// until then, and SVG export, print, share, reset and undo all test it before doing
        /// anything.
        /// </summary>
        private string lastOpened = null;
        /// <summary>
        /// Last value of sliderI, stored by sliderI_ValueChanged; ApplyEffect turns it into a
        /// percentage for effect 306.
        /// </summary>
        private static int sliderIValue;
        /// <summary>
        /// Computed once, when the type is first used: the machine-level TEMP folder plus a random
        /// name, so each process gets its own folder. ShowOpenDialog creates it, and it holds the
        /// executables copy, the per-photo effect folders and the final_PC_saved files.
        /// </summary>
        public static string MainFolder = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine) + "\\" + Path.GetRandomFileName();
        /// <summary>
        /// The input image scaled to the pixel size of the last effect result, so a canvas crop
        /// rectangle can be applied to it unchanged. It is replaced after each effect and each
        /// crop, and nulled when a new photo opens.
        /// </summary>
        private static System.Drawing.Bitmap _origResized;
        /// <summary>
        /// PNG on disk of _origResized. It is the source shown in drawingCanvasOrig and the extra
        /// path passed with effect 306.
        /// </summary>
        private static string _origImageFilePath;
        /// <summary>
        /// One login window for the control's whole lifetime, so a session from an earlier share is
        /// reused by later shares.
        /// </summary>
        private FacebookLogin fbLogin = new FacebookLogin();
        /// <summary>
        /// Written on the UI thread by btnShare_Click before the worker starts, then read by
        /// worker_DoWork on the background thread.
        /// </summary>
        private string tempSForUpload = "";
        public static string FFMPEG_EXE_NAME = "ffmpeg.exe";
        public static string CONVERT_EXE_NAME = "ct.exe";
        /// <summary>
        /// Set by InitCartoonizer once the executables have been copied, so later calls skip the
        /// copy. Being static, it holds for the whole process rather than per control.
        /// </summary>
        public static bool IS_INITIALIZED = false;

        public MainControl()
        {
            this.InitializeComponent(); 
        }

        private void btnColorBalance_Click(object sender, RoutedEventArgs e)
        {
            // Enum.Parse here is case-sensitive: the toggle's Tag text must match a ToolType
            // member name exactly, or it throws ArgumentException.
            this.drawingCanvas.Tool = (Cartoonizer.ToolsLib.ToolType)Enum.Parse(typeof(Cartoonizer.ToolsLib.ToolType), ((ToggleButton)sender).Tag.ToString());
            // The crop callback is set again on every tool click and stays set, so every crop
            // keeps the original beneath the canvas in step.
            this.drawingCanvas.CroppedImageCompleted = this.CroppedImageCompleted;
        }
        /// <summary>
        /// Crops the original layer with the same rectangle the canvas crop used, so the two stay
        /// aligned. rect is in _origResized pixels; that works because ApplyEffect resizes
        /// _origResized to the result's exact size. Before the first effect _origResized is null
        /// and nothing happens.
        /// </summary>
        public void CroppedImageCompleted(System.Drawing.Rectangle rect)
        {
            if (_origResized != null)
            {
                // The clone is taken from a copy, which is disposed at once. The old _origResized
                // is disposed only after the new picture has been assigned to the overlay.
                System.Drawing.Bitmap orig = new System.Drawing.Bitmap(_origResized); 
                var cropped = orig.Clone(rect, orig.PixelFormat);
                orig.Dispose();
                // Each crop writes a new file named with a random name plus a day-month and time
                // stamp, so the overlay's BitmapImage never points at a file that is being
                // rewritten.
                _origImageFilePath = CartoonizeHelper._EffectDirectory + @"tempfiles\" + System.IO.Path.GetRandomFileName() + System.DateTime.Now.ToString("ddMM_hhmmss") + ".png";
                cropped.Save(_origImageFilePath, System.Drawing.Imaging.ImageFormat.Png);
                System.Windows.Media.Imaging.BitmapImage OrigImgSource = new System.Windows.Media.Imaging.BitmapImage();
                OrigImgSource.BeginInit();
                OrigImgSource.UriSource = new System.Uri(_origImageFilePath);
                OrigImgSource.EndInit();
                this.drawingCanvasOrig.Source = OrigImgSource;
                this.drawingCanvasOrig.Visibility = System.Windows.Visibility.Visible;
                // The overlay takes the canvas's displayed size. For example, a 1500-wide canvas
                // at ActualScale 0.75 gives an overlay 1125 wide.
                this.drawingCanvasOrig.Width = this.drawingCanvas.Width * this.drawingCanvas.ActualScale;
                this.drawingCanvasOrig.Height = this.drawingCanvas.Height * this.drawingCanvas.ActualScale;
                _origResized.Dispose();
                // The cropped image becomes the new base, so a second crop's rectangle is measured
                // against the first crop rather than the full image.
                _origResized = cropped;
            }
        }
        /// <summary>
        /// The slider value is halved, rounded, then divided by 100 to give the canvas scale. For
        /// example, 150 gives 75, then 0.75, shown as "75%". Math.Round rounds halves to even, so
        /// 101 gives 50.5, then 50, then 0.5.
        /// </summary>
        private void zoomControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            drawingCanvas.ActualScale = Math.Round(e.NewValue / 2) / 100;
            // The overlay is resized with the canvas so the original stays exactly under the
            // cartoon at every zoom.
            drawingCanvasOrig.Width = drawingCanvas.Width * drawingCanvas.ActualScale;
            drawingCanvasOrig.Height = drawingCanvas.Height * drawingCanvas.ActualScale;
            scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            if (zoomText != null)
                zoomText.Text = string.Format("{0}%", Math.Round(e.NewValue / 2, 0));

        }
        /// <summary>
        /// Every slider handler reads all six sliders and sends the full current set, so no value
        /// is lost when only one slider moves. sliderB is cast to int before it is halved: 7.8
        /// gives 7, then 3.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int adap = (int)slider1.Value;
            int band = (int)slider2.Value;
            int det = (int)slider3.Value;
            int bordersize = (int)sliderB.Value / 2;
            int lumin = (int)sliderC.Value;           
            int intensity = (int)sliderI.Value;
            drawingCanvas.AdjustBrightness(bordersize, lumin, intensity, adap, band, det);
        }
        /// <summary>
        /// ShowOpenDialog returns once the background load has started. The overlay is therefore
        /// sized from the canvas as it is before the new photo appears. These lines also run when
        /// the dialog is cancelled.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.drawingCanvasOrig.Visibility = System.Windows.Visibility.Hidden;
            this.ShowOpenDialog();
            this.drawingCanvasOrig.Width = this.drawingCanvas.Width * this.drawingCanvas.ActualScale;
            this.drawingCanvasOrig.Height = this.drawingCanvas.Height * this.drawingCanvas.ActualScale;
            this.ApplyEffectButton1.Visibility = Visibility.Visible;
            this.Button_Open_Image.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Builds the toolbox buttons from packed image resources, four groups in all. In the
        /// designer it returns early, so no resource lookups happen there.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // All buttons share the EffectsButtonSkin style and the button_Click handler; only the
            // Tag differs between them.
            var style = (Style)this.FindResource("EffectsButtonSkin");
            var frameResources = new List<string>();
            var splatterResources = new List<string>();
            var variousFrameResources = new List<string>();
            var effectResources = new List<string>();

            // Effect buttons are tagged 1 through nombre_effects (34), one per resource image.
            for (int i = 1; i <= nombre_effects; i++)
            {
                effectResources.Add("effects/effet" + i + ".jpg");
            }
            foreach (var item in effectResources)
            {
                // The tag comes from the resource name. For example, "effects/effet12.jpg" is cut
                // at the '.' to "effects/effet12", then the first 13 characters ("effects/effet")
                // are dropped, leaving "12", which parses to 12. A name with no digits in that
                // place would make int.Parse throw.
                var name = item.Substring(0, item.IndexOf('.'));
                name = name.Substring(13);
                int tag = int.Parse(name);

                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                // The pack URI loads the image from the Resources folder compiled into the
                // CartoonArt assembly.
                bmp.UriSource = new Uri(string.Format("pack://application:,,,/CartoonArt;component/Resources/{0}", item));
                bmp.EndInit();

                // Tag holds a boxed int, which button_Click unboxes with an (int) cast; a Tag of
                // any other type would make that cast fail.
                var btn = new Button
                {
                    Tag = tag,
                    Style = style,
                    Content = new Image
                    {
                        IsHitTestVisible = false,
                        Source = bmp,
                        Stretch = Stretch.Uniform
                    }
                };
                btn.Click += this.button_Click;
                this.toolboxEffects.Items.Add(btn);             
            }
            //Splatters
            // Splatter buttons get tags 406 through nombre_mask (414).
            for (int i = 406; i <= nombre_mask; i++)
            {
                // Each name parses the same way as the effects: "effects/effet406.jpg" gives tag
                // 406.
                splatterResources.Add("effects/effet" + i + ".jpg");
            }
            foreach (var item in splatterResources)
            {
                var name = item.Substring(0, item.IndexOf('.'));
                name = name.Substring(13);
                int tag = int.Parse(name);

                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(string.Format("pack://application:,,,/CartoonArt;component/Resources/{0}", item));
                bmp.EndInit();

                var btn = new Button
                {
                    Tag = tag,
                    Style = style,
                    Content = new Image
                    {
                        IsHitTestVisible = false,
                        Source = bmp,
                        Stretch = Stretch.Uniform
                    }
                };                
                btn.Click += new RoutedEventHandler(button_Click);
                this.toolboxSplatters.Items.Add(btn);
            }
            //Frames
            // Frame buttons get tags 201 through 213.
            for (int i = 201; i <= 213; i++)
            {
                // Frame tags come from the names by the same 13-character cut.
                frameResources.Add("effects/effet" + i + ".jpg");
            }
            foreach (var item in frameResources)
            {
                var name = item.Substring(0, item.IndexOf('.'));
                name = name.Substring(13);
                int tag = int.Parse(name);

                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(string.Format("pack://application:,,,/CartoonArt;component/Resources/{0}", item));
                bmp.EndInit();

                var btn = new Button
                {
                    Tag = tag,
                    Style = style,
                    Content = new Image
                    {
                        IsHitTestVisible = false,
                        Source = bmp,
                        Stretch = Stretch.Uniform
                    }
                };
                btn.Click += new RoutedEventHandler(button_Click);
                this.toolboxFrames.Items.Add(btn);
            }
            
            //Various Frames
            // These entries are PNG, not JPG, and their buttons go into the Resize toolbox.
            variousFrameResources.Add("effects/effet300.png");
            // The '.png' ending does not disturb the parsing: "effects/effet300.png" still gives
            // tag 300.
            variousFrameResources.Add("effects/effet301.png");
            variousFrameResources.Add("effects/effet302.png");
            variousFrameResources.Add("effects/effet303.png");

            foreach (var item in variousFrameResources)
            {
                var name = item.Substring(0, item.IndexOf('.'));
                name = name.Substring(13);
                int tag = int.Parse(name);

                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                bmp.UriSource = new Uri(string.Format("pack://application:,,,/CartoonArt;component/Resources/{0}", item));
                bmp.EndInit();

                var btn = new Button
                {
                    Tag = tag,
                    Style = style,
                    Content = new Image
                    {
                        IsHitTestVisible = false,
                        Source = bmp,
                        Stretch = Stretch.Uniform
                    }

                };
               
                btn.Click += new RoutedEventHandler(button_Click);
                this.toolboxResize.Items.Add(btn);
            }
        }
        // Each button will call this method to action based on tag value
        private void button_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast skips senders that are not Buttons. Tags 5, 11 and 12 only show the
            // locked message. Every other tag goes to ApplyEffect with no completion callback.
            var button = sender as Button;
            if (button != null)
            {
                int tagValue = (int)button.Tag;
                if (tagValue == 5 || tagValue == 11 || tagValue== 12)
                {
                    MessageBox.Show("This effect only works in the full version." + Environment.NewLine + "You can unlock it by purchasing the full version from toonstudio.example", "Locked Effect :(");

                }
                else
                {
                    // ApplyEffect can return at once when the quality choice stops it. The text
                    // below is still made visible in that case.
                    ApplyEffect(tagValue, null);
                    progressbartext.Visibility = System.Windows.Visibility.Visible;
                }
                    
            }
        }
        //Save the Display Image to file
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The result exists only once an effect has run on the opened photo.
            if (!File.Exists(MainFolder + "//final_PC_saved.png"))
            {
                MessageBox.Show("Please apply an effect before saving.");
                return;
            }
            // The filter string pairs each label with its pattern, separated by '|'.
            var dlg = new SaveFileDialog();            
            var sb = new StringBuilder();                       
            sb.Append("PNG Files (*.png)|*.png|");
            sb.Append("JPG Files (*.jpg)|*.jpg|");
            sb.Append("JPEG Files (*.jpeg)|*.jpeg|");
            sb.Append("BMP Files (*.bmp)|*.bmp");
            dlg.Filter = sb.ToString();
            // FilterIndex is 1-based, so 1 preselects the PNG entry.
            dlg.FilterIndex = 1;
            if (dlg.ShowDialog() == true)
            {
                // The extension check ignores case, and any other extension saves nothing.
                var extension = Path.GetExtension(dlg.FileName).ToLowerInvariant();
                if (extension == ".png")
                {
                    SaveToFile_png(dlg.FileName);
                }
                else if (extension == ".jpg")
                {
                    SaveToFile_jpg(dlg.FileName);
                }
                else if (extension == ".jpeg")
                {
                    SaveToFile_jpg(dlg.FileName);
                }
                else if (extension == ".bmp")
                {
                    SaveToFile_bmp(dlg.FileName);
                }
            }
        }
        /// <summary>
        /// Reopens the latest result in MainFolder and writes it with 300 dpi resolution metadata.
        /// SetResolution changes only the dpi, not the pixel size. The jpg and bmp methods differ
        /// from this one only in the ImageFormat they pass.
        /// </summary>
        private void SaveToFile_png(string fileName)
        {
            
                // Bitmap(path) keeps the source file open until Dispose, which here comes right
                // after the save.
                var mybitmap = new System.Drawing.Bitmap(MainFolder+"//final_PC_saved.png");
                mybitmap.SetResolution(300f, 300f);
                mybitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
                mybitmap.Dispose();
            

        }
        private void SaveToFile_jpg(string fileName)
        {

            var mybitmap = new System.Drawing.Bitmap(MainFolder + "//final_PC_saved.png");
            mybitmap.SetResolution(300f, 300f);
            mybitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            mybitmap.Dispose();


        }
        private void SaveToFile_bmp(string fileName)
        {

            var mybitmap = new System.Drawing.Bitmap(MainFolder + "//final_PC_saved.png");
            mybitmap.SetResolution(300f, 300f);
            mybitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);
            mybitmap.Dispose();

        }

        /// <summary>
        /// Writes the latest result as PNG at 300 dpi, the same output as SaveToFile_png.
        /// </summary>
        private void SaveToFile(string fileName)
        {

            System.Drawing.Imaging.ImageCodecInfo myImageCodecInfo;
            
            System.Drawing.Imaging.EncoderParameters myEncoderParameters;

            myImageCodecInfo = GetEncoderInfo("image/png");         

        
            myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1);
            

            var mybitmap = new System.Drawing.Bitmap(MainFolder + "//final_PC_saved.png");
            mybitmap.SetResolution(300f, 300f);
            
            mybitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
            mybitmap.Dispose();
        }
        //Save the Display Image to file
        private void btnSVG_Click(object sender, RoutedEventArgs e)
        {
            // Nothing to export before a photo has been opened: the canvas is empty.
            if (this.lastOpened == null)
                return;
            // With AddExtension and DefaultExt set, a name typed without an extension gets ".svg"
            // appended.
            var dlg = new SaveFileDialog();
            var sb = new StringBuilder();            
            sb.Append("SVG Files (*.svg)|*.svg");
            dlg.Filter = sb.ToString();
            dlg.DefaultExt = "svg";
            dlg.AddExtension = true;
            dlg.FilterIndex = 0;
            
            if (dlg.ShowDialog() == true)
            {
                // On a copy that is not registered, the canvas is flattened to a new lastApply and
                // effect -1 runs on it; the SVG is copied only from ApplyEffect's completion
                // callback, so the copy waits for the effect. A registered copy copies the SVG
                // left by the last effect straight away.
                if (Secure.Instance.IsRegistered != ApplicationStat.Registered)
                {
                    var temp = this.drawingCanvas.ExportToImage();
                    var tempS = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    // The random name has a three-character extension. Replacing it gives
                    // ".svg", but the contents are PNG-encoded.
                    tempS = tempS.Substring(0, tempS.Length - 3) + "svg";
                    temp.Save(tempS, System.Drawing.Imaging.ImageFormat.Png);
                    temp.Dispose();
                    this.lastApply = tempS;
                    // The canvas is cleared and shows the flattened image, so what the user sees
                    // matches the new lastApply.
                    this.drawingCanvas.DeleteAll();
                    this.drawingCanvas.SetBackground(lastApply);
                    this.ApplyEffectButton.Visibility = Visibility.Hidden;
                    this.Button_Undo.Visibility = System.Windows.Visibility.Hidden;
                    this.SetProgressBarVisibility(Visibility.Visible, "Done", false);
                    this.progressbartext.Visibility = System.Windows.Visibility.Hidden;
                    // The callback runs on the UI thread after the result is shown and before
                    // Completed is set. If ApplyEffect returns early because of the quality
                    // choice, the callback never runs.
                    this.ApplyEffect(-1, () =>
                        {
                            this.SaveToFileSVG(dlg.FileName);
                        });
                }
                else
                {
                    this.SaveToFileSVG(dlg.FileName);
                }
            }
        }
        private void SaveToFileSVG(string fileName)
        {
            // Copies the SVG that the effect step writes into MainFolder. It must exist before
            // this is called. An existing file is overwritten, as the save dialog has asked.
            var tempSvg = Path.Combine(MainFolder + "//final_PC_saved.svg");
            
             // File.Copy throws FileNotFoundException when the source SVG is absent.
             File.Copy(tempSvg, fileName, true);
                
        }
        /// <summary>
        /// Linear search through the installed encoders by MIME type; it returns null when none
        /// matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            ImageCodecInfo[] encoders;

            encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < encoders.Length; i++)
                if (encoders[i].MimeType == mimeType)
                    return encoders[i];

            return null;
        }
        /// <summary>
        /// Folder holding this process's copy of the executables. InitCartoonizer sets it, and
        /// ApplyEffect passes it to each CartoonizeImage call.
        /// </summary>
        public static string MainExecutablesPath { get; set; }
        /// <summary>
        /// MainFolder with a trailing backslash, set by the open task. The
        /// imagemagick_original_size and imagemagick_new_size copies are written there.
        /// </summary>
        public static string MainExecutablesPath1 { get; set; }

        /// <summary>
        /// Called every 700 ms by ApplyEffect's polling task. All its work is queued to the UI
        /// thread, so the file reads and writes happen there. The percentage is the file count in
        /// CartoonizeHelper.path times 100, divided by 123; 41 files gives 33%. The count includes
        /// the marker files this method writes into that same folder.
        /// </summary>
        void UpdatePercentage()
        {
            this.progressbartext.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    int count = 0;


                    
                        count = Directory.GetFiles(CartoonizeHelper.path).Count();
                    int val = 123;
                    int sum = (count * 100) / (val);
                    
                    // file.txt is the first progress marker; the loop below creates file1.txt,
                    // file2.txt and so on after it.
                    var progressFilePath = Path.Combine(CartoonizeHelper.path, @"file.txt");
                                        
                    if (!File.Exists(progressFilePath))
                    {
                        using (FileStream fs = File.Create(progressFilePath))
                        {
                            Byte[] title = new UTF8Encoding(true).GetBytes("0");

                            fs.Write(title, 0, title.Length);

                        }
                    }

                    // At 100% or more neither the bar nor the text changes any further.
                    if (sum < 100)
                    {
                        int g = 1;
                        if (g <= 100)
                        {

                            // The loop walks file.txt, file1.txt, … and stops at the first missing
                            // name, which it then creates; the bar ends 3 px per step. First call:
                            // width 3, file1.txt created. Second call: width 6, file2.txt created.
                            // So each poll adds 3 px, up to 300 when g reaches 101; at that point
                            // the loop exits on g and file100.txt is recreated.
                            while (File.Exists(progressFilePath) && (g < 101))
                            {
                                
                                progressFilePath = Path.Combine(CartoonizeHelper.path, @"file" + g + ".txt");
                                this.NewProgressBar_Plein.Width = g * 3;
                                g = g + 1;
                            }
                            //Create new file
                            using (FileStream fs = File.Create(progressFilePath))
                            {
                                Byte[] title = new UTF8Encoding(true).GetBytes("0");

                                fs.Write(title, 0, title.Length);

                            }


                        }
                        // The text shows the count-based percentage, not the bar's width.
                        this.progressbartext.Text = "\r\n Conversion in progress...\r\n " + sum.ToString() + "%\r\n";

                    }

                }
                catch (Exception ex)
                {

                }
            }));
        }

        /// <summary>
        /// Applies the Cartoonize Effect
        /// </summary>
        /// <param name="effectId">Effect ID <see cref="int"/></param>
        public void ApplyEffect(int effectId, Action a)
        {
            // SD or HD is stored in the static HD_Conversion_Value before anything else changes.
            // Full HD, or no choice at all, returns with only a message: nothing is hidden, copied
            // or started, and a is never called.
            if (radioButtonSD.IsChecked == true)
                HD_Conversion_Value = "SD";
            else if (radioButtonHD.IsChecked == true)
                HD_Conversion_Value = "HD";
            else if (radioButtonFullHD.IsChecked == true)
            {
                MessageBox.Show("Full HD Mode only works in the full version." + Environment.NewLine + "You can unlock it by purchasing the full version from toonstudio.example", "Locked Mode :(");
                return;
            }
            else
            {
                MessageBox.Show("Please select Conversion Quality");
                return;
            }

            // These buttons stay hidden until one of the completion actions below shows them
            // again.
            this.Button_Open_Image.Visibility = Visibility.Hidden;
            this.ApplyEffectButton.Visibility = System.Windows.Visibility.Hidden;
            this.Button_Undo.Visibility = System.Windows.Visibility.Hidden;            
            this.progressbartext.Visibility = System.Windows.Visibility.Visible;
            this.WaitingImage.Visibility = System.Windows.Visibility.Visible;
                this.NewProgressBar_Vide.Visibility = System.Windows.Visibility.Visible;
                this.NewProgressBar_Plein.Visibility = System.Windows.Visibility.Visible;
                
                this.progressbartext.Text = "\r\n Loading...\r\n" + " Please wait..\r\n";
            // Completed is reset before the poll task starts. Otherwise the loop would exit at
            // once on the true value left by the previous run.
            this.Completed = false;            
            // Each run works on a fresh copy of lastApply, named with a random name plus a stamp;
            // after the helper returns, tempS is displayed as the result. The copy is made on the
            // UI thread at click time, and the run never changes lastApply itself. File.Copy
            // throws if lastApply is empty or missing.
            string tempS = CartoonizeHelper._EffectDirectory + @"tempfiles\" + System.IO.Path.GetRandomFileName() + System.DateTime.Now.ToString("ddMM_hhmmss") + ".png";
            if (!File.Exists(tempS))
            {                
                System.IO.File.Copy(this.lastApply, tempS);
            }
              
            // Polls about every 700 ms until Completed becomes true. Completed is set on the UI
            // thread only after the result has been shown and the callback has run, or once a
            // failed effect has been reported.
            Task.Factory.StartNew(() => { while (!this.Completed) { this.UpdatePercentage(); Thread.Sleep(700); } });            
            // InitCartoonizer runs on this worker, so the first effect also waits for the
            // executables to be copied.
            Task.Factory.StartNew(() =>
            {
                InitCartoonizer();
                // Publishes this run's input path in the static OriginalImage.
                OriginalImage = this.lastApply;
                if (effectId == 306)
                {
                    // Maps sliderIValue from 0..255 to a percentage with integer division: 128
                    // gives 12800 / 255 = 50, and 255 gives 100. Every other effect gets a fixed
                    // 50 and an empty path.
                    int factor = (sliderIValue * 100) / 255;

                    CartoonizeHelper.CartoonizeImage(MainExecutablesPath, tempS, effectId, GetImageMagickExecutablePath(), factor, _origImageFilePath);
                    
                }

                else
                {
                    CartoonizeHelper.CartoonizeImage(MainExecutablesPath, tempS, effectId, GetImageMagickExecutablePath(), 50, "");
                }

                // Queued to the UI thread once the helper returns. It shows tempS and rebuilds the
                // original layer: lastApply is scaled to the result's width and height, saved as a
                // new PNG and shown beneath the canvas. This keeps _origResized the same pixel
                // size as the result, so crops line up.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.drawingCanvas.DeleteAll();
                    this.drawingCanvas.SetBackground(tempS);
                    // Bitmap.FromFile keeps each file locked until it is disposed; both bitmaps
                    // are disposed right after the sizing.
                    System.Drawing.Bitmap returnImage = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(tempS);
                    System.Drawing.Bitmap temporal = (System.Drawing.Bitmap)System.Drawing.Bitmap.FromFile(lastApply);
                    _origResized = new System.Drawing.Bitmap(temporal, new Size(returnImage.Width, returnImage.Height));
                    returnImage.Dispose();
                    temporal.Dispose();
                    _origImageFilePath = CartoonizeHelper._EffectDirectory + @"tempfiles\" + System.IO.Path.GetRandomFileName() + System.DateTime.Now.ToString("ddMM_hhmmss") + ".png";
                    _origResized.Save(_origImageFilePath, System.Drawing.Imaging.ImageFormat.Png);
                    System.Windows.Media.Imaging.BitmapImage OrigImgSource = new System.Windows.Media.Imaging.BitmapImage();
                    OrigImgSource.BeginInit();
                    OrigImgSource.UriSource = new System.Uri(_origImageFilePath);
                    OrigImgSource.EndInit();
                    this.drawingCanvasOrig.Source = OrigImgSource;
                    this.drawingCanvasOrig.Visibility = System.Windows.Visibility.Visible;
                    this.drawingCanvasOrig.Width = this.drawingCanvas.Width * this.drawingCanvas.ActualScale;
                    this.drawingCanvasOrig.Height = this.drawingCanvas.Height * this.drawingCanvas.ActualScale;
                }));
               
                // Both actions are queued from the same thread at the default priority, so this
                // one runs after the result is shown. Both branches restore the same buttons and
                // hide the progress widgets. Only the unregistered branch sends the trial message
                // together with the registration window.
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                        {
                            
                            if (Secure.Instance.IsRegistered == ApplicationStat.Registered)
                            {
                                this.SetProgressBarVisibility(Visibility.Hidden, "Converted Successfully", true);
                                this.progressbartext.Visibility = Visibility.Hidden;
                                this.WaitingImage.Visibility = Visibility.Hidden;
                                this.progressbartext_Update.Visibility = Visibility.Hidden;
                                this.ApplyEffectButton.Visibility = Visibility.Visible;
                                this.Button_Undo.Visibility = System.Windows.Visibility.Visible;
                                MainWindow mainWindow = this.FindAncestor<System.Windows.Window>() as MainWindow;
                                mainWindow.SetProgressBarVisibility(Visibility.Visible, "Done", false);

                                this.progressbartext.Visibility = Visibility.Hidden;
                                this.Menu.Visibility = Visibility.Visible;
                                this.btnSave.Visibility = System.Windows.Visibility.Visible;
                                this.effectsPanelPin.Visibility = Visibility.Visible;
                                this.Button_Open_Image.Visibility = Visibility.Visible;
                                this.NewProgressBar_Vide.Visibility = Visibility.Hidden;
                                this.NewProgressBar_Plein.Visibility = Visibility.Hidden;
                                
                                

                            }
                            else
                            {                                
                                this.progressbartext.Visibility = Visibility.Hidden;
                                this.WaitingImage.Visibility = Visibility.Hidden;
                                this.progressbartext_Update.Visibility = Visibility.Hidden;
                                this.SetProgressBarVisibility(Visibility.Hidden, "Converted successfully!\r\n \r\nYou are using a Trial version, please note that this Trial version will add \r\na watermark to the cartoonized photo.", true);
                                this.ApplyEffectButton.Visibility = Visibility.Visible;
                                this.Button_Undo.Visibility = System.Windows.Visibility.Visible;
                                this.Menu.Visibility = Visibility.Visible;
                                this.btnSave.Visibility = System.Windows.Visibility.Visible;
                                this.effectsPanelPin.Visibility = Visibility.Visible;
                                this.Button_Open_Image.Visibility = Visibility.Visible;
                                this.NewProgressBar_Vide.Visibility = Visibility.Hidden;
                                this.NewProgressBar_Plein.Visibility = Visibility.Hidden;
                            }
                        
                            // The callback runs before Completed is set, so polling continues
                            // until it returns.
                            if(a!=null)
                            {
                                a();
                            }
                        Completed = true;

                        }));
            }).ContinueWith(t => this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The effect failed: say why, give the buttons back and stop the polling.
                this.SetProgressBarVisibility(Visibility.Hidden, null, false);
                // OnlyOnFaulted means this runs only when the worker throws, in InitCartoonizer,
                // CartoonizeImage or before the actions are queued. Exceptions inside the queued
                // UI actions happen after the task has finished and do not reach here. The task's
                // AggregateException wraps the thrown exception, hence InnerException.
                MessageBox.Show("The effect could not be applied." + Environment.NewLine + t.Exception.InnerException.Message);
                this.ApplyEffectButton.Visibility = Visibility.Visible;
                this.Button_Undo.Visibility = System.Windows.Visibility.Visible;
                this.Button_Open_Image.Visibility = Visibility.Visible;
                Completed = true;
            })), TaskContinuationOptions.OnlyOnFaulted);
        }
        /// <summary>
        /// Hides the five local progress widgets whatever visibility is passed; visibility, message
        /// and showRegWindow go to MainWindow. Callers that want progressbartext visible set it
        /// again afterwards, as Button_undo does.
        /// </summary>
        private void SetProgressBarVisibility(Visibility visibility, string message,bool showRegWindow)
        {
          
            MainWindow mainWindow = this.FindAncestor<System.Windows.Window>() as MainWindow;
            this.progressbartext.Visibility = Visibility.Hidden;
            this.progressbartext_Update.Visibility = Visibility.Hidden;
            this.WaitingImage.Visibility = Visibility.Hidden;
            this.NewProgressBar_Vide.Visibility = Visibility.Hidden;
            this.NewProgressBar_Plein.Visibility = Visibility.Hidden;
            mainWindow.SetProgressBarVisibility(visibility, message, showRegWindow);
        }
        /// <summary>
        /// Only a copy that is not registered is forwarded to MainWindow; a registered one does
        /// nothing here.
        /// </summary>
        public void CheckForRegistration()
        {
            if (Secure.Instance.IsRegistered != ApplicationStat.Registered)
            {
                MainWindow mainWindow = this.FindAncestor<System.Windows.Window>() as MainWindow;
                mainWindow.CheckForRegistration();
            }
        }
        /// <summary>
        /// Mirrors the IM folder into a random subfolder of MainFolder, then copies update316.gmic
        /// into the AppData gmic folder, overwriting any earlier copy. The flag is set last, so a
        /// copy that throws leaves it false and the next call starts over in another random folder.
        /// It is called from ApplyEffect's worker and from Button_Click_1 on the UI thread.
        /// </summary>
        private static void InitCartoonizer()
        {
            if (!IS_INITIALIZED)
            {
                // Get Path 
                string convertExecPath = GetImageMagickExecutablePath();
                // The random file name without its extension serves as the folder name.
                MainExecutablesPath = Path.Combine(MainFolder, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()));
                Directory.CreateDirectory(MainExecutablesPath);
                // Copy all 
                foreach (string dirPath in Directory.GetDirectories(convertExecPath, "*", SearchOption.AllDirectories))
                    Directory.CreateDirectory(dirPath.Replace(convertExecPath, MainExecutablesPath));
                // Replace swaps the source root for the target root: IM\modules\x.dll becomes
                // <MainExecutablesPath>\modules\x.dll. The folders are created first, so each
                // file's target folder already exists; existing files are overwritten.
                foreach (string newPath in Directory.GetFiles(convertExecPath, "*.*", SearchOption.AllDirectories))
                    File.Copy(newPath, newPath.Replace(convertExecPath, MainExecutablesPath), true);

                //copy custom effects for image magick into gmic folder
                string gmicFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\gmic\\";
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(gmicFolder);
                string gmicFile = gmicFolder + "update316.gmic";
                File.Copy(convertExecPath + "\\update316.gmic", gmicFile, true);

                IS_INITIALIZED = true;


            }
        }  
        /// <summary>
        /// Path of the C32 folder next to the running assembly.
        /// </summary>
        private static string GetGmicExecutablePath() 
        {
            var programFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(MainControl)).Location);
            return Path.Combine(programFolder, "C32");
           
        }
        /// <summary>
        /// Path of the IM folder next to the running assembly. It is both the source of
        /// InitCartoonizer's copy and the path passed to every CartoonizeImage call.
        /// </summary>
        private static string GetImageMagickExecutablePath()
        {
            var programFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(MainControl)).Location);
            return Path.Combine(programFolder, "IM");

        }
        /// <summary>
        /// InitCartoonizer runs synchronously on the UI thread here. The canvas clear is only
        /// queued, so ShowAbout is called before the clear runs.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            InitCartoonizer();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                //Memory Clean up
                drawingCanvas.DeleteAll();
                MemoryManage.minimizeMemory();
            }));
            ShowAbout();
        }
        /// <summary>
        /// A registered copy shows the about window; any other copy gets the registration check
        /// instead.
        /// </summary>
        private void ShowAbout()
        {
            MainWindow mainWindow = this.FindAncestor<System.Windows.Window>() as MainWindow;
            if (Secure.Instance.IsRegistered == ApplicationStat.Registered)
            {
                mainWindow.ShowAbout();
            }
            else {
                mainWindow.CheckForRegistration();
            }
        }

        /// <summary>
        /// Process.Start with a URL opens it with the shell's default handler.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(Properties.Settings.Default.HelpUrl);
        }

        private void btnSoftwares_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(Properties.Settings.Default.SoftwaresUrl);
        }

        /// <summary>
        /// Written on the UI thread and read by the polling task, which sees a true value on its
        /// next check, about 700 ms at most.
        /// </summary>
        protected bool Completed { get; set; }

        /// <summary>
        /// Same full recompute as Slider_ValueChanged, fired by a different slider.
        /// </summary>
        private void Slider_ValueChanged_1(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int adap = (int)slider1.Value;
            int band = (int)slider2.Value;
            int det = (int)slider3.Value;
            int bordersize = (int)sliderB.Value / 2;
            int lumin = (int)sliderC.Value;
            int intensity = (int)sliderI.Value;
            drawingCanvas.AdjustBrightness(bordersize, lumin, intensity, adap, band, det);
        }
        /// <summary>
        /// Same full recompute as Slider_ValueChanged, fired by a different slider.
        /// </summary>
        private void Slider2_ValueChanged_1(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int adap = (int)slider1.Value;
            int band = (int)slider2.Value;
            int det = (int)slider3.Value;
            int bordersize = (int)sliderB.Value / 2;
            int lumin = (int)sliderC.Value;
            int intensity = (int)sliderI.Value;
            drawingCanvas.AdjustBrightness(bordersize, lumin, intensity, adap, band, det);
        }
        private void sliderI_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Stored before the recompute, so a later effect 306 uses the latest intensity.
            sliderIValue = (int)sliderI.Value;
            int adap = (int)slider1.Value;
            int band = (int)slider2.Value;
            int det = (int)slider3.Value;
            int bordersize = (int)sliderB.Value / 2;
            int lumin = (int)sliderC.Value;
            int intensity = (int)sliderI.Value;
            drawingCanvas.AdjustBrightness(bordersize, lumin, intensity, adap, band, det);
        }

        private void btnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Multiplies by 1.25 and the slider clamps to its own Minimum and Maximum. For
            // example, 200 becomes 250, which zoomControl_ValueChanged shows as "125%".
            this.sliderZoom.Value = this.sliderZoom.Value * 1.25;
        }

        private void btnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            this.sliderZoom.Value = this.sliderZoom.Value / 1.25;
        }
        private static ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
        {

            // Searches the decoder list by format GUID and returns null when none matches.
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();

            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }


        /// <summary>
        /// The full path the user picked, set on the UI thread before loading starts.
        /// </summary>
        public static string fileName_origin;
        /// <summary>
        /// Shows the Open Dialog and loads an Image
        /// </summary>
        internal void ShowOpenDialog()
        {
            var dialog = new OpenFileDialog();
            var sb = new StringBuilder();
            sb.Append("JPEG Files (*.jpeg)|*.jpeg|");
            sb.Append("PNG Files (*.png)|*.png|");
            sb.Append("JPG Files (*.jpg)|*.jpg|");
            sb.Append("GIF Files (*.gif)|*.gif|");
            sb.Append("All picture files|*.jpeg;*.png;*.jpg;*.gif|");
            sb.Append("All files (*.*)|*.*");
            dialog.Filter = sb.ToString();
            // FilterIndex is 1-based, so 5 preselects "All picture files".
            dialog.FilterIndex = 5;
            if (dialog.ShowDialog() == true)
            {
                // MainFolder is created on the first open; on later opens CreateDirectory does
                // nothing.
                Directory.CreateDirectory(MainFolder);
                // A new photo has no result and no original beneath the canvas yet.
                File.Delete(MainFolder + "//final_PC_saved.png");
                // Dropping the old original layer makes CroppedImageCompleted do nothing until the
                // next effect rebuilds it.
                _origResized = null;
                _origImageFilePath = null;
                // Each photo gets its own effect folder, so temp files and canvas.png from
                // different photos never share a folder.
                CartoonizeHelper._EffectDirectory = MainFolder + "\\" + Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + "\\";
                this.ApplyEffectButton1.Visibility = Visibility.Visible;
                Button_Open_Image.Visibility = Visibility.Hidden;
                fileName_origin = dialog.FileName;
                var fileName = dialog.FileName;
                // The progress widgets are hidden here; the window shows its status and, for a
                // copy that is not registered, the registration popup.
                this.SetProgressBarVisibility(Visibility.Visible,null,true);
                // The method returns right after starting this task. The canvas updates are queued
                // to the UI thread from inside it.
                Task.Factory.StartNew(() =>
            {
                MainExecutablesPath1 = MainFolder +"\\";
                try
                {
                    if (!Directory.Exists(CartoonizeHelper._EffectDirectory + @"tempfiles\")) {
                        Directory.CreateDirectory(CartoonizeHelper._EffectDirectory + @"tempfiles\");
                    }
                }
                catch (Exception ex)
                {
                }
                 // The task produces three outputs: the working copy (tempfileName) that effects
                 // start from, a 1500-pixel canvas copy for large photos, and the picked file
                 // copied unchanged to imagemagick_original_size.png.
                 string tempfileName = CartoonizeHelper._EffectDirectory+@"tempfiles\"+Path.GetRandomFileName()+ DateTime.Now.ToString("ddMM_hhmmss") + ".png";
                 string tempfileName_canvas = CartoonizeHelper._EffectDirectory + @"tempfiles\"+"canvas.png";
                 string tempfileName2 = MainExecutablesPath1 + "imagemagick_original_size.png";
                 int width = 0;
                 int height = 0;
                 // Image.FromFile locks the picked file; the using block releases it once the
                 // copies are written.
                 using (System.Drawing.Image ImageToResize = System.Drawing.Image.FromFile(fileName))
                 {
                     width = ImageToResize.Width;
                     height = ImageToResize.Height;
                     File.Copy(fileName, tempfileName2, true);

                     // Width equal to height takes this landscape branch. From 1024 wide, the
                     // working copy is Conversion_Value wide and the canvas copy 1500 wide, with
                     // heights truncated to int. For example, 3000x2000 gives ratio 1.5, so a
                     // 4500x3000 working copy, and ratio 0.5, so a 1500x1000 canvas copy.
                     if (width >= height)
                     {
                         if (!(width < 1024))
                         {

                             //Calculate Width and Height
                             var ratio1 = (float)Conversion_Value / (float)width;
                             var result1 = (float)height * ratio1;
                             var intresult1 = (int)result1;
                             var bmp = new System.Drawing.Bitmap(ImageToResize, new System.Drawing.Size(Conversion_Value, intresult1));
                             bmp.Save(tempfileName, System.Drawing.Imaging.ImageFormat.Png);
                             bmp.Dispose();

                             //for canvas
                             //Calculate Width and Height
                             var ratio = (float)1500 / (float)width;
                             var result = (float)height * ratio;
                             var intresult = (int)result;
                             var bmp12 = new System.Drawing.Bitmap(ImageToResize, new System.Drawing.Size(1500, intresult));
                             bmp12.Save(tempfileName_canvas, System.Drawing.Imaging.ImageFormat.Png);
                             bmp12.Dispose();
                             Dispatcher.BeginInvoke(new Action(() =>
                             {
                                 // Set on the UI thread as the picture appears, so an effect clicked
                                 // from now on runs on this photo.
                                 lastOpened = lastApply = tempfileName;
                                 // The canvas shows the 1500-wide copy, while effects run on the
                                 // larger working copy.
                                 this.drawingCanvas.DeleteAll();
                                 this.drawingCanvas.SetBackground(tempfileName_canvas);
                                 MemoryManage.minimizeMemory();
                                 SetProgressBarVisibility(Visibility.Collapsed, null, false);
                                 ReadDefaultEffect();
                                 this.Menu.Visibility = Visibility.Visible;
                                 this.btnSave.Visibility = System.Windows.Visibility.Visible;
                                 MemoryManage.minimizeMemory();
                                 this.drawingCanvas.UpdateLayout();
                             }));
                         }
                         else
                         {
                             // Below 1024 wide, the working copy is scaled up to 1450 wide and the
                             // canvas shows the picked file unchanged. For example, 800x600 gives
                             // ratio 1.8125 and height 1087.5, truncated to 1087, so 1450x1087.
                             if (width < 1024)
                             {
                                 //Calculate Width and Height
                                 var ratio11 = (float)1450 / (float)width;
                                 var result11 = (float)height * ratio11;
                                 var intresult11 = (int)result11;
                                 var bmp11 = new System.Drawing.Bitmap(ImageToResize, new System.Drawing.Size(1450, intresult11));
                                 bmp11.Save(tempfileName, System.Drawing.Imaging.ImageFormat.Png);
                                 bmp11.Dispose();
                                 Dispatcher.BeginInvoke(new Action(() =>
                                 {
                                     lastOpened = lastApply = tempfileName;
                                     this.drawingCanvas.DeleteAll();
                                     this.drawingCanvas.SetBackground(fileName);
                                     MemoryManage.minimizeMemory();
                                     SetProgressBarVisibility(Visibility.Collapsed, null, false);
                                     ReadDefaultEffect();
                                     this.Menu.Visibility = Visibility.Visible;
                                     this.btnSave.Visibility = System.Windows.Visibility.Visible;
                                     MemoryManage.minimizeMemory();
                                     this.drawingCanvas.UpdateLayout();
                                 }));
                             }
                         }


                     }
                     else
                     {
                         // Portrait photos follow the same rules on the height. For example,
                         // 2000x3000 gives a 3000x4500 working copy and a 1000x1500 canvas copy.
                         if (width < height)
                         {
                             if (!(height < 1024))
                             {
                                 //Calculate Width and Height
                                 var ratio1 = (float)Conversion_Value / (float)height;
                                 var result1 = (float)width * ratio1;
                                 var intresult1 = (int)result1;
                                 var bmp = new System.Drawing.Bitmap(ImageToResize, new System.Drawing.Size(intresult1, Conversion_Value));
                                 bmp.Save(tempfileName, System.Drawing.Imaging.ImageFormat.Png);
                                 bmp.Dispose();

                                 //for canvas
                                 //Calculate Width and Height
                                 var ratio = (float)1500 / (float)height;
                                 var result = (float)width * ratio;
                                 var intresult = (int)result;
                                 var bmp11 = new System.Drawing.Bitmap(ImageToResize, new System.Drawing.Size(intresult, 1500));
                                 bmp11.Save(tempfileName_canvas, System.Drawing.Imaging.ImageFormat.Png);
                                 bmp11.Dispose();
                                 Dispatcher.BeginInvoke(new Action(() =>
                                 {
                                     lastOpened = lastApply = tempfileName;
                                     this.drawingCanvas.DeleteAll();
                                     this.drawingCanvas.SetBackground(tempfileName_canvas);
                                     MemoryManage.minimizeMemory();
                                     SetProgressBarVisibility(Visibility.Collapsed, null, false);
                                     ReadDefaultEffect();
                                     this.Menu.Visibility = Visibility.Visible;
                                     this.btnSave.Visibility = System.Windows.Visibility.Visible;
                                     MemoryManage.minimizeMemory();
                                     this.drawingCanvas.UpdateLayout();
                                 }));
                             }
                             else
                             {
                                 // For example, 600x800 gives ratio 1.8125 on the height and width
                                 // 1087.5, truncated to 1087, so 1087x1450.
                                 if (height < 1024)
                                 {
                                     //Calculate Width and Height
                                     var ratio11 = (float)1450 / (float)height;
                                     var result11 = (float)width * ratio11;
                                     var intresult11 = (int)result11;
                                     var bmp11 = new System.Drawing.Bitmap(ImageToResize, new System.Drawing.Size(intresult11, 1450));
                                     bmp11.Save(tempfileName, System.Drawing.Imaging.ImageFormat.Png);
                                     bmp11.Dispose();
                                     Dispatcher.BeginInvoke(new Action(() =>
                                     {
                                         lastOpened = lastApply = tempfileName;
                                         this.drawingCanvas.DeleteAll();
                                         this.drawingCanvas.SetBackground(fileName);
                                         MemoryManage.minimizeMemory();
                                         SetProgressBarVisibility(Visibility.Collapsed, null, false);
                                         ReadDefaultEffect();
                                         this.Menu.Visibility = Visibility.Visible;
                                         this.btnSave.Visibility = System.Windows.Visibility.Visible;
                                         MemoryManage.minimizeMemory();
                                         this.drawingCanvas.UpdateLayout();
                                     }));
                                 }
                             }
                         }

                     }
                    
                 }
                
                MemoryManage.minimizeMemory();

                // This copy runs on the worker after the source has been released; it is not
                // ordered against the queued UI update, which may run before or after it.
                string tempfileName2_new1 = MainExecutablesPath1 + "imagemagick_new_size.png";
                File.Copy(tempfileName, tempfileName2_new1, true);
            });
                // The task captured only fileName, so the builder and dialog can be dropped at
                // once, without waiting for the load.
                sb.Clear();
                sb = null;
                dialog = null;
                GC.Collect();
            
            }
            else
            {
                sb.Clear();
                sb = null;
                dialog = null;
                GC.Collect();
            
            }
        }

        /// <summary>
        /// The picture scaled to fit within maxWidth x maxHeight, keeping its aspect ratio.
        /// </summary>
        public static System.Drawing.Image ResizeImage(int maxWidth, int maxHeight, System.Drawing.Image Image)
        {
           

                // Scales by the smaller of the two ratios, so the picture fits the box and keeps
                // its shape. For example, 4000x3000 into 1000x1000: min(0.25, 0.333) = 0.25,
                // giving 1000x750. Smaller pictures are scaled up the same way. The caller owns
                // the returned image.
                double ratio = Math.Min((double)maxWidth / Image.Width, (double)maxHeight / Image.Height);
                int newWidth = (int)Math.Round(Image.Width * ratio);
                int newHeight = (int)Math.Round(Image.Height * ratio);

                return Image.GetThumbnailImage(newWidth,newHeight,null,IntPtr.Zero);
              
        }
        public System.Drawing.Image resizeImage(System.Drawing.Image imgToResize, System.Drawing.Size size)
        {
            // Draws the picture stretched to exactly size, so the aspect ratio is not kept. It
            // uses bicubic interpolation, and the caller owns and disposes the returned bitmap.
            int destWidth = size.Width;
            int destHeight = size.Height;
            System.Drawing.Bitmap b = new System.Drawing.Bitmap(destWidth, destHeight);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            g.Dispose();
            return b;
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            // The panel's Tag holds its toggle button, and the toggle's Tag holds the panel's
            // starting margin. A checked toggle slides the panel back to that margin: after a 600
            // ms delay it animates for 400 ms, accelerating throughout. HoldEnd keeps the final
            // margin once the animation ends.
            StackPanel control = sender as StackPanel;
            ToggleButton button = control.Tag as ToggleButton;
            var initialMargin = (Thickness)button.Tag;
            if (button.IsChecked == true)
            {
                ThicknessAnimation animation = new ThicknessAnimation(initialMargin, new Duration(new TimeSpan(0, 0, 0, 0, 400)), System.Windows.Media.Animation.FillBehavior.HoldEnd);
                animation.BeginTime = new TimeSpan(0, 0, 0, 0, 600);
                animation.AccelerationRatio = 1;
                control.BeginAnimation(MarginProperty, animation);
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // The canvas is reset to the full-size working copy, and effect 308 then runs on it.
            if(this.lastOpened!=null)
            {
                this.drawingCanvas.DeleteAll();
                this.drawingCanvas.SetBackground(this.lastOpened);
                SetProgressBarVisibility(Visibility.Visible, null, false);
                // Runs effect 308 on the opened image: lastApply is reset before ApplyEffect copies it.
                lastApply = lastOpened;
                this.ApplyEffect(308, null);
                MemoryManage.minimizeMemory();
            }
        }

        private void Button_undo(object sender, RoutedEventArgs e)
        {
            // ApplyEffect returns right after starting, so the background switches to lastApply,
            // this run's input, until effect 307's result replaces it. The widget changes below
            // run after ApplyEffect and override its progress display, leaving only
            // progressbartext visible. They also run when ApplyEffect returned early.
            if (this.lastOpened != null)
            {
                this.ApplyEffect(307, null);

                this.drawingCanvas.SetBackground(this.lastApply);
                MemoryManage.minimizeMemory();
                Button_Undo.Visibility = System.Windows.Visibility.Hidden;
                SetProgressBarVisibility(Visibility.Hidden, null, false);
                this.progressbartext.Visibility = Visibility.Visible;
                this.progressbartext_Update.Visibility = Visibility.Hidden;
                this.WaitingImage.Visibility = Visibility.Hidden;
                this.NewProgressBar_Vide.Visibility = Visibility.Hidden;
                this.NewProgressBar_Plein.Visibility = Visibility.Hidden;
                
            }
        }

        private void Button_Click_Open_Image(object sender, RoutedEventArgs e)
        {
            // File.Copy throws when no effect has written final_PC_saved.png yet. The destination
            // name is new each time, so the copy never overwrites an earlier one. The shell then
            // opens the copy with the default app for PNG.
            var sourcepath = MainFolder + "//final_PC_saved.png";
            var destpath = Path.GetTempPath() + "//final_PC_saved_" + Path.GetRandomFileName() + ".png";
            File.Copy(sourcepath, destpath);
            System.Diagnostics.Process.Start(destpath);
        }
        private void UpdateIcons(string lastOpened)
        {
            // Only asks MemoryManage to trim memory.
            MemoryManage.minimizeMemory();

        }
        private void ProcessImage(System.Drawing.Bitmap bitmap, Cartoonizer.ToolsLib.Desginer.Toolbox toolBox, int tVal)
        {
            // The bitmap is encoded to PNG in memory. OnLoad makes EndInit decode it fully, so the
            // stream can be disposed when the using block ends. tVal is the item's position in the
            // toolbox, not its tag, and that item must be a Button whose Content is an Image.
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;
                var bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
               bitmapimage.EndInit();

                 ((System.Windows.Controls.Image)((System.Windows.Controls.Button)toolBox.Items[tVal]).Content).Source = bitmapimage;
            }
            MemoryManage.minimizeMemory();
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            if (this.lastOpened == null)
                return;

            var dlg = new PrintDialog();
            if (dlg.ShowDialog() == true)
            {
                // The image is centred on the printable area. Math.Max pins an image larger than
                // the page to the top-left corner. For example, a 600-wide image on an 816-wide
                // area starts at X = 108.
                var img = this.drawingCanvas.GetImageSource();

                var visual = new DrawingVisual();
                using (var context = visual.RenderOpen())
                {
                    context.DrawImage(img, new Rect { Width = img.Width, Height = img.Height, X = Math.Max(0, (dlg.PrintableAreaWidth - img.Width) / 2), Y = Math.Max(0, (dlg.PrintableAreaHeight - img.Height) / 2) });
                }

                dlg.PrintVisual(visual, "My Image");
            }
        }


        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            if (this.lastOpened == null)
                return;
            // The login window is modal. IsLoggedIn is checked again afterwards, because the user
            // can close it without logging in; in that case nothing is shared.
            if (!this.fbLogin.IsLoggedIn)
            {
                this.fbLogin.ShowDialog();
            }
            if (this.fbLogin.IsLoggedIn)
            {
               
                var bg = new BackgroundWorker();
                bg.DoWork += this.worker_DoWork;
                bg.RunWorkerCompleted += this.worker_RunWorkerCompleted;
                this.SetProgressBarVisibility(Visibility.Visible, null, false);
                // The canvas is exported on the UI thread, and only the file path is handed to the
                // worker through tempSForUpload.
                System.Drawing.Image temp = this.drawingCanvas.ExportToImage();
                tempSForUpload = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                // Replaces the random extension with ".png" to match the encoding.
                tempSForUpload = tempSForUpload.Substring(0, tempSForUpload.Length - 3) + "png";
                temp.Save(tempSForUpload, System.Drawing.Imaging.ImageFormat.Png);
                temp.Dispose();
                bg.RunWorkerAsync();
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // DoWork sets Result in both its try and its catch, so the unboxing always finds a
            // bool.
            bool res = (bool)e.Result;
            SetProgressBarVisibility(Visibility.Hidden, null, true);
            if (!res)
                MessageBox.Show("The photo could not be shared on Facebook.");
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Result is false first, so an exception thrown before the assignment below
                // completes still leaves false.
                e.Result = false;
                e.Result = this.PostImage(this.fbLogin.AccessToken,"https://toonstudio.example/page", this.tempSForUpload);
            }
            catch (Exception ex)
            {
                e.Result = false;
            }
        }

        public bool PostImage(string AccessToken, string Status, string ImagePath)
        {
            try
            {
                // Posts to /me/photos with Status as the message and the file as a PNG stream. The
                // stream stays open for the whole post. Any exception gives false.
                Facebook.FacebookClient fb = new Facebook.FacebookClient(AccessToken);
                using (System.IO.FileStream fs = System.IO.File.OpenRead(ImagePath))
                {
                    fb.Post("/me/photos", new { message = Status,
                        Source = new Facebook.FacebookMediaStream { ContentType = "image/png", FileName = System.IO.Path.GetFileName(ImagePath) }.SetValue(fs)
                    
                    });
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                // A fresh effect folder, so this run's files do not mix with the opened photo's.
                CartoonizeHelper._EffectDirectory = MainFolder + "\\" + Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + "\\";
                if (!Directory.Exists(CartoonizeHelper._EffectDirectory + @"tempfiles\")) { Directory.CreateDirectory(CartoonizeHelper._EffectDirectory + @"tempfiles\"); }
            }
            catch (Exception ex)
            {
            }
            this.SetProgressBarVisibility(Visibility.Visible,"Done",false);
            this.progressbartext.Visibility = Visibility.Hidden;
            // The flattened canvas becomes the new lastApply, so effect 306 works on what is
            // currently on screen.
            var temp = this.drawingCanvas.ExportToImage();
            try
            {
                var tempS = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                tempS = tempS.Substring(0, tempS.Length - 3) + "png";
                temp.Save(tempS, System.Drawing.Imaging.ImageFormat.Png);
                temp.Dispose();
                this.lastApply = tempS;
                this.drawingCanvas.DeleteAll();
                this.drawingCanvas.SetBackground(lastApply);
                this.ApplyEffectButton.Visibility = Visibility.Hidden;
                this.Button_Undo.Visibility = System.Windows.Visibility.Hidden;
                MemoryManage.minimizeMemory();
                // Effect 306 takes its factor from sliderI, and also the _origImageFilePath left
                // by the last effect or crop.
                ApplyEffect(306, null);
            }
            catch (Exception ex)
            {
            }
        }

        public static string ReadDefaultEffect()        {
            // Returns "" when the file is missing. If the file exists but is empty, ReadLine
            // returns null, and so does this method. Only the first line is read.
            string value1 = "";
        string appFolder =
            System.Environment.GetFolderPath(
            System.Environment.SpecialFolder.ApplicationData) +
            @"\CartoonArt\";

        if (!Directory.Exists(appFolder))
           Directory.CreateDirectory(appFolder);

            if (Directory.Exists(appFolder))
            {
                var basePath = appFolder + @"CartoonArtEffect0.txt";
                
               
                if(File.Exists(basePath))
                {
                    using (StreamReader sr = new StreamReader(basePath))
                    {
                        value1 = sr.ReadLine();

                    }
                }
            }
            return value1;

        }
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {

            // Flattens the canvas into a new PNG that becomes lastApply, without running an
            // effect, so the next effect starts from it.
            SetProgressBarVisibility(Visibility.Visible, "Done", false);
                this.progressbartext.Visibility = Visibility.Hidden;
                var temp = this.drawingCanvas.ExportToImage();
                var tempS = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                tempS = tempS.Substring(0, tempS.Length - 3) + "png";
                temp.Save(tempS, System.Drawing.Imaging.ImageFormat.Png);
                temp.Dispose();
                this.lastApply = tempS;
                this.drawingCanvas.DeleteAll();
                this.drawingCanvas.SetBackground(lastApply);
                this.ApplyEffectButton.Visibility = Visibility.Hidden;
                this.Button_Undo.Visibility = System.Windows.Visibility.Hidden;
                MemoryManage.minimizeMemory();
        }

        public static void SaveDefaultEffect(string effectName)
        {
            

            
            // The file is overwritten (append is false) and no newline is written;
            // ReadDefaultEffect reads it back as the first line.
            string appFolder =
                System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.ApplicationData) +
                @"\CartoonArt\";

            if (!Directory.Exists(appFolder))
                Directory.CreateDirectory(appFolder);

                var path = appFolder + @"CartoonArtEffect0.txt"; ;
                using (StreamWriter w = new StreamWriter(path, false))
                {
                    w.Write(effectName);
                }
         }



        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            // The scroller gets the width left after 280 on each side. For example, a width of
            // 1400 gives a MaxWidth of 840. At 560 or less the previous limit is kept.
            if (this.ActualWidth - 280 - 280 > 0)
            {
                scroller.MaxWidth = this.ActualWidth - 280 - 280;
            }


            scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            // The height limit is set only once the menu has been measured, at menu height plus
            // 60.
            if (this.Menu.ActualHeight > 0)
            {
                scroller.MaxHeight = Menu.ActualHeight + 60;
            }
             // AutoFlush applies to all Debug listeners for the whole process.
             System.Diagnostics.Debug.AutoFlush = true;
        }
    }

}
