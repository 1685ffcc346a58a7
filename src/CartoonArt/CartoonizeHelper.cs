using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using CartoonArt.View;

namespace CartoonArt
{
    /// <summary>
    /// The effect engine: runs ImageMagick's convert on the picture for each effect, splatter and frame, and
    /// writes the result files that Save, Open Result and SVG read.
    /// </summary>
    public static class CartoonizeHelper
    {
        private static readonly string[] FrameColours = { "#8B4513", "black", "white", "#DAA520", "#1E3A8A", "#7F1D1D", "#14532D", "silver", "#6B21A8", "#F97316", "#0EA5E9", "#DB2777", "#3F3F46" };

        /// <summary>
        /// The folder of the opened photo's temporary files; MainControl sets it for each photo and each Apply.
        /// </summary>
        public static string _EffectDirectory;

        /// <summary>
        /// The work folder of the run in progress, a new one under _EffectDirectory for each run.
        /// </summary>
        public static string path;

        /// <summary>
        /// Applies effect effectId to the picture at imagePath and writes the result back to imagePath.
        /// </summary>
        public static void CartoonizeImage(string executablesPath, string imagePath, int effectId, string imageMagickPath, int factor, string origImagePath)
        {
            path = Path.Combine(_EffectDirectory, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()));
            Directory.CreateDirectory(path);
            string convert = Path.Combine(executablesPath, MainControl.CONVERT_EXE_NAME);
            string result = Path.Combine(path, "result.png");
            // SD reduces the result to the canvas size that ShowOpenDialog uses; HD keeps the prepared size.
            string resize = MainControl.HD_Conversion_Value == "SD" ? " -resize 1500x1500>" : "";
            Run(convert, Quote(imagePath) + EffectArguments(effectId, SizeOf(imagePath), factor, origImagePath) + resize + " " + Quote(result));
            if (File.Exists(result))
                File.Copy(result, imagePath, true);

            string png = Path.Combine(MainControl.MainFolder, "final_PC_saved.png");
            var size = SizeOf(imagePath);
            if (Secure.Instance.IsRegistered == ApplicationStat.Registered)
                File.Copy(imagePath, png, true);
            else
                Run(convert, Quote(imagePath) + " -gravity southeast -pointsize " + Math.Max(12, size.Width / 25) + " -fill #FFFFFFC0 -stroke #00000080 -annotate +20+20 \"CartoonArt trial - toonstudio.example\" " + Quote(png));
            File.WriteAllText(Path.Combine(MainControl.MainFolder, "final_PC_saved.svg"), string.Format(
                "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"{0}\" height=\"{1}\" viewBox=\"0 0 {0} {1}\">\n<image width=\"{0}\" height=\"{1}\" xlink:href=\"data:image/png;base64,{2}\"/>\n</svg>\n",
                size.Width, size.Height, Convert.ToBase64String(File.ReadAllBytes(png))));
        }

        /// <summary>
        /// convert's operations for an effect, run between the picture and the result; none for 307 (Undo),
        /// 308 (Original) and -1 (SVG).
        /// </summary>
        private static string EffectArguments(int effectId, Size size, int factor, string origImagePath)
        {
            int frame = Math.Max(size.Width, size.Height) / 35;
            if (effectId >= 1 && effectId <= MainControl.nombre_effects)
            {
                // Simplified colours times dark outlines; each id its own colour levels, smoothing, line weight and tone.
                int levels = 3 + (effectId - 1) % 6;
                int smooth = 1 + (effectId - 1) / 6 % 3;
                int line = 1 + (effectId - 1) / 18;
                string tone = effectId % 3 == 0 ? " -colorspace gray" : effectId % 5 == 0 ? " -sepia-tone 80%" : "";
                return string.Format(" ( -clone 0 -blur 0x{0} -posterize {1} ) ( -clone 0 -colorspace gray -blur 0x{2} -edge 3 -negate -threshold 90% -morphology Erode Disk:{3} ) -delete 0 -compose multiply -composite{4}",
                    smooth, levels, smooth + 2, line, tone);
            }
            if (effectId >= 201 && effectId <= 213)
            {
                // Each frame its own colour and width, plain or bevelled in turn.
                int i = effectId - 201;
                int width = frame * (2 + i % 3) / 3;
                return i % 2 == 0 ? string.Format(" -bordercolor {0} -border {1}", FrameColours[i], width)
                    : string.Format(" -mattecolor {0} -frame {1}x{1}+{2}+{2}", FrameColours[i], width, width / 3);
            }
            if (effectId >= 406 && effectId <= MainControl.nombre_mask)
            {
                // Blurred noise, seeded by the id and gathered towards the centre, cut into splatter shapes
                // through which the picture shows on white.
                int maskHeight = Math.Max(1, 300 * size.Height / size.Width);
                return string.Format(" ( -size 300x{0} xc: -seed {1} +noise Random -colorspace gray -blur 0x{2} -normalize radial-gradient:white-black -compose blend -define compose:args=50 -composite -normalize -threshold 50% -resize {3}x{4}! -blur 0x3 ) -alpha off -compose copy_opacity -composite -compose over -background white -flatten",
                    maskHeight, effectId, 4 + (effectId - 406) % 3 * 2, size.Width, size.Height);
            }
            switch (effectId)
            {
                case 300:
                    return string.Format(" -bordercolor white -border {0} -bordercolor black -border {1}", frame, frame / 3);
                case 301:
                    return string.Format(" -mattecolor #8B5A2B -frame {0}x{0}+{1}+0", frame, frame / 2);
                case 302:
                    return string.Format(" -mattecolor gray -frame {0}x{0}+0+{1}", frame, frame / 2);
                case 303:
                    return string.Format(" -bordercolor white -border {0} -gravity south -background white -splice 0x{1}", frame, frame * 3);
                case 306:
                    // The original over the picture by factor percent, resized to the picture's size.
                    return string.Format(" ( {0} -resize {1}x{2}! ) -compose blend -define compose:args={3} -composite", Quote(origImagePath), size.Width, size.Height, factor);
                default:
                    return "";
            }
        }

        private static Size SizeOf(string file)
        {
            using (var image = Image.FromFile(file))
                return image.Size;
        }

        private static string Quote(string file)
        {
            return "\"" + file + "\"";
        }

        private static void Run(string convert, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(convert, arguments) { UseShellExecute = false, CreateNoWindow = true }))
                process.WaitForExit();
        }
    }
}
