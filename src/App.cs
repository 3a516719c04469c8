using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;

namespace TechRevitPlugins
{
    /// <summary>
    /// The add-in's start: puts its buttons on the ribbon.
    /// </summary>
    public class App : IExternalApplication
    {
        public static App app;
        /// <summary>
        /// Quick buttons that show the two newest recent families.
        /// </summary>
        public PushButton RecentFamilyBtn1;
        public PushButton RecentFamilyBtn2;

        public Result OnStartup(UIControlledApplication application)
        {
            app = this;
            string assembly = typeof(App).Assembly.Location;
            RibbonPanel panel = application.CreateRibbonPanel("构件库");
            panel.AddItem(new PushButtonData("CloudFamily", "云构件库", assembly, typeof(CloudFamilyCommand).FullName));
            panel.AddItem(new PushButtonData("CollectFamily", "我的收藏", assembly, typeof(CollectFamilyCommand).FullName));
            panel.AddItem(new PushButtonData("RecentFamily", "最近使用", assembly, typeof(RecentFamilyCommand).FullName));
            RecentFamilyBtn1 = (PushButton)panel.AddItem(new PushButtonData("RecentFamily1", "最近使用1", assembly, typeof(RecentFamilyCommand).FullName));
            RecentFamilyBtn2 = (PushButton)panel.AddItem(new PushButtonData("RecentFamily2", "最近使用2", assembly, typeof(RecentFamilyCommand).FullName));
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public static Bitmap ResizeImage(Bitmap bmp, int width, int height)
        {
            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(bmp, new Rectangle(0, 0, width, height), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
            }
            return result;
        }

        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage result = new BitmapImage();
                result.BeginInit();
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.StreamSource = stream;
                result.EndInit();
                result.Freeze();
                return result;
            }
        }
    }
}
