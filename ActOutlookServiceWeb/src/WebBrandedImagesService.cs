/*
 * Loads icons embedded as manifest resources in this assembly and returns them as Icon objects or
 * small bitmaps. The resource name is THIS_NAMESPACE plus the lowercased file name, and only names
 * ending in ".ico" are accepted. GetBrandedIcon passes straight through to GetIcon, which throws
 * for a name with any other extension and returns null for a missing resource. GetBrandedImage
 * goes through GetImageFromIco at the 16-pixel size, and that method swallows every exception.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Act.Outlook.Service.Interfaces;

namespace Act.Outlook.Service.Web
{
    /// <summary>
    /// Factory class to retrieve branded image and icon objects.
    /// </summary>
    public sealed class WebBrandedImagesService : IBrandedImagesService
    {
        private const string ICON_FILE_EXTENSION = ".ico";
        private const string GIF_FILE_EXTENSION = ".gif";
        /// <summary>
        /// Prefix for resource lookups; for example "Contact.ico" is looked up as
        /// "Act.Outlook.Service.Web.Resources.contact.ico", so the embedded resources have to be
        /// stored under lowercased names.
        /// </summary>
        private const string THIS_NAMESPACE = "Act.Outlook.Service.Web.Resources.";

        /// <summary>
        /// Requested square size, which GetImageFromIco maps to 16, 24, 32 and 100 pixels.
        /// </summary>
        private enum ImageSize
        {
            small,
            medium,
            large,
            max
        }
        /// <summary>
        /// Gets icon according to given string.
        /// </summary>
        /// <param name="iconName">Icon name.</param>
        /// <returns>Icon object.</returns>
        public static Icon GetIcon(string iconName)
        {
            Icon imageIcon = null;
            // The extension test ignores case, so "LOGO.ICO" passes; a name with any other
            // extension throws instead of returning null.
            if (iconName.ToLower().EndsWith(ICON_FILE_EXTENSION))
            {
                try
                {
                    Stream imageStream = typeof(WebBrandedImagesService).Assembly.
                        GetManifestResourceStream(THIS_NAMESPACE + iconName.ToLower());

                    // A missing resource returns null here, while GetImageFromIco treats the same
                    // case as an error.
                    if (imageStream == null)
                        return null;

                    imageIcon = new Icon(imageStream);
                    imageStream.Dispose();
                }
                catch (Win32Exception)
                {
                    // Only Win32Exception is turned into null; any other exception from the Icon
                    // constructor reaches the caller.
                    imageIcon = null;
                }
            }
            else
                throw new Exception(string.Format(strings.InvalidIconFile, iconName));

            return imageIcon;
        }

        /// <summary>
        /// Draws the icon at the chosen size onto a new transparent square bitmap. Failures,
        /// including the argument checks, are caught and swallowed, so a failure before the bitmap
        /// exists returns null.
        /// </summary>
        private static Image GetImageFromIco(string imageName, ImageSize imageSize)
        {
            Image branded = null;
            try
            {
                if (imageName == null)
                    throw new ArgumentNullException(imageName);

                if (imageName.Length == 0)
                    throw new ArgumentException(strings.InvalidImageNameNameNotSpecified);

                Icon imageIcon = null;
                int size = 0;

                if (imageName.ToLower().EndsWith(ICON_FILE_EXTENSION))
                {
                    Stream imageStream = typeof(WebBrandedImagesService).Assembly.GetManifestResourceStream(THIS_NAMESPACE + imageName.ToLower());

                    if (imageStream == null)
                        throw new Exception(string.Format(strings.InvalidIconFile, imageName));

                    switch (imageSize)
                    {
                        case ImageSize.small:
                            // Icon(Stream, width, height) picks the image inside the .ico that is
                            // closest to the requested size.
                            imageIcon = new Icon(imageStream, 16, 16);
                            size = 16;
                            break;
                        case ImageSize.medium:
                            imageIcon = new Icon(imageStream, 24, 24);
                            size = 24;
                            break;
                        case ImageSize.large:
                            imageIcon = new Icon(imageStream, 32, 32);
                            size = 32;
                            break;
                        case ImageSize.max:
                            imageIcon = new Icon(imageStream, 100, 100);
                            size = 100;
                            break;
                    }
                    imageStream.Dispose();
                }
                else
                    throw new Exception(string.Format(strings.InvalidIconFile, imageName));

                // The canvas matches the requested size; for example, small gives a 16x16 bitmap
                // with the icon drawn at the origin.
                Bitmap imageBmp = new Bitmap(size, size, PixelFormat.Format16bppRgb555);
                imageBmp.MakeTransparent();
                branded = imageBmp;
                Graphics graphics = Graphics.FromImage(branded);
                graphics.DrawIcon(imageIcon, 0, 0);
                graphics.Dispose();
                imageIcon.Dispose();
            }
            catch (Exception)
            {
            }
            return branded;
        }

        /// <summary>
        /// Implements IBrandedImagesService.GetBrandedImage.
        /// </summary>
        public Image GetBrandedImage(string image)
        {
            // Branded images always use the 16-pixel version.
            return GetImageFromIco(image, ImageSize.small);
        }

        /// <summary>
        /// Implements IBrandedImagesService.GetBrandedIcon.
        /// </summary>
        public Icon GetBrandedIcon(string icon)
        {
            return GetIcon(icon);
        }

        /// <summary>
        /// Gets the branded icon text.
        /// </summary>
        public string GetBrandedIconText()
        {
            return "Web Outlook History Service";
        }
    }
}
