/*
 * Holds one plugin menu entry read from XML and turns its icon file into a 16x16 GDI bitmap handle
 * for native menus. Parse builds an entry from an XML string. MenuIconPtr loads the icon through
 * GetBitmap on first read and caches both the Bitmap and its HBITMAP. Dispose releases that handle
 * with DeleteObject and disposes the cached Bitmap.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;

namespace Common.Plugin.Platform.Menu
{
    public class PluginMenuItem : IDisposable
    {
        private bool disposed;

        #region Public Properties
        public string Application
        {
            get;
            set;
        }

        public string MenuText
        {
            get;
            set;
        }

        public string MenuIcon
        {
            get;
            set;
        }

        public string Verb
        {
            get;
            set;
        }

        public string VerbCanonicalName
        {
            get;
            set;
        }

        public string VerbHelpText
        {
            get;
            set;
        }

        public string VerbCommand
        {
            get;
            set;
        }
        #endregion

        public uint Ordinal
        {
            get;
            set;
        }

        /// <summary>
        /// Null means the handle has not been built yet; IntPtr.Zero means a load was tried and
        /// found no icon.
        /// </summary>
        private IntPtr? menuIconPtr = null;
        public IntPtr MenuIconPtr
        {
            get
            {
                if (menuIconPtr == null)
                {
                    // Set to Zero before loading, so a missing icon file is not tried again on
                    // every read.
                    menuIconPtr = IntPtr.Zero;

                    Bitmap image = GetBitmap(16,16);
                    // GetHbitmap creates a new GDI object, which Dispose frees.
                    if (image != null)
                        menuIconPtr= image.GetHbitmap();
                }
                return menuIconPtr.Value;
            }
        }

        private Bitmap menuIconImage = null;

        /// <summary>
        /// Loads MenuIcon into menuIconImage, disposing any earlier image, and returns it. When
        /// MenuIcon is empty or names no existing file, it returns whatever menuIconImage already
        /// holds, which may be null.
        /// </summary>
        private Bitmap GetBitmap(int width, int height)
        {
            if(!string.IsNullOrEmpty(MenuIcon) && File.Exists(MenuIcon))
            {
                if(menuIconImage!=null)
                    menuIconImage.Dispose();

                // A path ending in .dll has its associated icon extracted; any other file is
                // loaded as an image.
                if(MenuIcon.TrimEnd().EndsWith(".dll"))
                {
                    Icon icon = Icon.ExtractAssociatedIcon(MenuIcon.TrimEnd());
                    menuIconImage = icon.ToBitmap();
                    icon.Dispose();
                }
                else
                {
                    menuIconImage = Image.FromFile(MenuIcon) as Bitmap;
                }

                // A wrongly sized image is redrawn onto a new canvas and then disposed; for
                // example, a 32x32 icon is scaled into a 16x16 bitmap with bicubic interpolation.
                if(menuIconImage.Width!=width || menuIconImage.Height!=height)
                {
                    Bitmap resizedImage = new Bitmap(width,height);

                    using(Graphics ctx = Graphics.FromImage(resizedImage))
                    {
                        ctx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        ctx.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        ctx.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                        ctx.DrawImage(menuIconImage,new Rectangle(0,0,width,height));
                    }

                    menuIconImage.Dispose();
                    menuIconImage=resizedImage;
                }

                // White pixels become transparent so that the icon blends into the menu.
                menuIconImage.MakeTransparent(Color.White);
            }
            return menuIconImage;
        }

        /// <summary>
        /// XmlSerializer fills only the public read/write properties, so MenuIconPtr is never read
        /// from XML; malformed XML or any other error returns null instead of throwing.
        /// </summary>
        public static PluginMenuItem Parse(string xmlString)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(PluginMenuItem));

                return (PluginMenuItem)serializer.Deserialize(new StringReader(xmlString));
            }
            catch
            {
                return null;
            }
        }

        #region IDisposable Implementation
        /// <summary>
        /// Repeated calls do nothing once the disposed flag is set.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                if(menuIconPtr!=null)
                {
                    if(menuIconPtr.Value!=IntPtr.Zero)
                    {
                        NativeMethods.DeleteObject(menuIconPtr.Value);
                        menuIconPtr= null;
                    }
                }

                if(menuIconImage!=null)
                {
                    menuIconImage.Dispose();
                    menuIconImage = null;
                }

                disposed = true;
            }
        }
        #endregion
    }
}
