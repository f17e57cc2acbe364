using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace NemoClient.Common.Auth
{
    /// <summary>
    /// A picture verification code (captcha) for the sign-in form: a random code (CheckCode) and
    /// a PNG picture of it with noise lines and dots.
    /// </summary>
    public class ValidCode
    {
        public enum CodeType
        {
            /// <summary>
            /// Letters only; I and O are left out since they read like 1 and 0.
            /// </summary>
            Alphas
        }

        private const string Alphas = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private static readonly Random random = new Random();

        public string CheckCode { get; private set; }

        public ValidCode(int length, CodeType type)
        {
            StringBuilder code = new StringBuilder(length);
            lock (random)
            {
                for (int i = 0; i < length; i++)
                    code.Append(Alphas[random.Next(Alphas.Length)]);
            }
            CheckCode = code.ToString();
        }

        /// <summary>
        /// Draws the code and returns the PNG picture as a stream positioned at its start.
        /// </summary>
        public MemoryStream CreateCheckCodeImage()
        {
            const int charWidth = 18;
            int width = CheckCode.Length * charWidth + 12;
            const int height = 30;
            MemoryStream stream = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font("Arial", 15, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.Clear(Color.White);
                lock (random)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        using (Pen pen = new Pen(Color.FromArgb(random.Next(120, 220), random.Next(120, 220), random.Next(120, 220))))
                            g.DrawLine(pen, random.Next(width), random.Next(height), random.Next(width), random.Next(height));
                    }
                    for (int i = 0; i < CheckCode.Length; i++)
                    {
                        using (Brush brush = new SolidBrush(Color.FromArgb(random.Next(0, 120), random.Next(0, 120), random.Next(0, 120))))
                            g.DrawString(CheckCode[i].ToString(), font, brush, 6 + i * charWidth, random.Next(0, 6));
                    }
                    for (int i = 0; i < 60; i++)
                        bitmap.SetPixel(random.Next(width), random.Next(height), Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                }
                g.DrawRectangle(Pens.Silver, 0, 0, width - 1, height - 1);
                bitmap.Save(stream, ImageFormat.Png);
            }
            stream.Position = 0;
            return stream;
        }
    }
}
