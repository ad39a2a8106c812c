/*
 * Decodes image bytes, computes an output size and a source rectangle from the chosen mode, draws
 * that region scaled onto a white canvas, and returns the canvas encoded as BMP bytes.
 * MakeThumbnail does the sizing and drawing, then hands the canvas to GetByImage for encoding.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Zalvotia.Abp.Upload.Uploads
{
    public class ImageHelper
    {
        public static byte[] MakeThumbnail(byte[] srcImg, int width, int height, string mode = "HW")
        {
            //低压缩比
            using Image originalImage = Image.FromStream(new MemoryStream(srcImg));
            int tow = width;
            int toh = height;
            int at_x = 0;
            int at_y = 0;
            int ow = originalImage.Width;
            int oh = originalImage.Height;
            switch (mode)
            {
                case "W"://指定宽，高按原图片等比例缩放
                    // Integer math keeps the aspect ratio: a 400x200 source with width 100 gives
                    // height 200*100/400 = 50.
                    toh = originalImage.Height * width / originalImage.Width;
                    break;
                case "H"://指定高，宽按原图片等比例缩放
                    tow = originalImage.Width * height / originalImage.Height;
                    break;
                case "Cut"://指定高宽裁减（不变形）
                    // Crops the centered region that matches the target aspect ratio, so the
                    // output is filled without distortion; for 400x200 into 100x100 the source is
                    // wider, so a 200x200 region starting at x = 100 is used.
                    if ((double)originalImage.Width / originalImage.Height > (double)tow / toh)
                    {
                        oh = originalImage.Height;
                        ow = originalImage.Height * tow / toh;
                        at_y = 0;
                        at_x = (originalImage.Width - ow) / 2;
                    }
                    else
                    {
                        ow = originalImage.Width;
                        oh = originalImage.Width * height / tow;
                        at_x = 0;
                        at_y = (originalImage.Height - oh) / 2;
                    }
                    break;
                // Any other mode, including the default "HW", draws the whole source into exactly
                // width by height, which can stretch it.
                default:
                    break;
            }
            //新建一个bmp图片
            using Image bitmap = new Bitmap(tow, toh);
            //新建一个画板
            using Graphics graphics = Graphics.FromImage(bitmap);
            //设置高质量插值法
            graphics.InterpolationMode = InterpolationMode.High;
            //设置高质量,低速度呈现平滑程度
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            //清空画布并以白色背景填充
            graphics.Clear(Color.White);
            //在指定位置并且按指定大小绘制原图片的指定部分
            graphics.DrawImage(originalImage, new Rectangle(0, 0, tow, toh),
                new Rectangle(at_x, at_y, ow, oh),
                GraphicsUnit.Pixel);
            return GetByImage(bitmap);//图片转换成数组

        }

        private static byte[] GetByImage(Image img)
        {
            if (img.Equals(null) == false)
            {
                using (MemoryStream mem = new MemoryStream())
                {
                    using (Bitmap bmp = new Bitmap(img))
                    {
                        // Copies into a new Bitmap and saves it as BMP, so the returned bytes are
                        // BMP whatever format the input had.
                        bmp.Save(mem, System.Drawing.Imaging.ImageFormat.Bmp);
                        return mem.ToArray();
                    }
                }
            }
            else
            {
                return null;
            }
        }
    }
}
