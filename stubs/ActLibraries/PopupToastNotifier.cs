// Stand-in for the maker's toast window (Act.Shared.Windows.Forms): a borderless form that shows a
// title, a content text and a URL in the given rectangles and raises a click event for each area.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Act.Shared.Windows.Forms
{
    public class PopupToastNotifier : Form
    {
        private Image closeImage;
        private Point closeLocation;
        private string title = string.Empty, content = string.Empty;
        private readonly Timer timer = new Timer();

        public PopupToastNotifier()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(300, 80);
            timer.Tick += (s, e) => { if (!(KeepVisibleOnMousOver && Bounds.Contains(Cursor.Position))) { timer.Stop(); Hide(); } };
        }

        public Rectangle TitleRectangle { get; set; }
        public Rectangle ContentRectangle { get; set; }
        public Rectangle UrlRectangle { get; set; }
        public bool CloseClickable { get; set; }
        public bool TitleClickable { get; set; }
        public bool ContentClickable { get; set; }
        public bool UrlClickable { get; set; }
        public bool EnableSelectionRectangle { get; set; }
        public bool KeepVisibleOnMousOver { get; set; }
        public bool ReShowOnMouseOver { get; set; }
        public string UrlText { get; private set; } = string.Empty;

        public event EventHandler TitleClick;
        public event EventHandler ContentClick;
        public event EventHandler CloseClick;
        public event EventHandler UrlClick;

        public void SetBackgroundBitmap(Image image, Color transparencyColor)
        {
            BackgroundImage = image;
            TransparencyKey = transparencyColor;
            Size = image.Size;
        }

        public void SetCloseBitmap(Image image, Color transparencyColor, Point location)
        {
            closeImage = image;
            closeLocation = location;
        }

        private Rectangle CloseRectangle
        {
            get { return new Rectangle(closeLocation, new Size(10, 10)); }
        }

        /// <summary>Shows the toast at the bottom right of the screen for timeToStay milliseconds.</summary>
        public void Show(string title, string content, string url, int timeToShow, int timeToStay, int timeToHide, string footerText, string footerUrl)
        {
            this.title = title ?? string.Empty;
            this.content = content ?? string.Empty;
            UrlText = url ?? string.Empty;
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width, area.Bottom - Height);
            Show();
            Invalidate();
            timer.Interval = Math.Max(1, timeToShow + timeToStay + timeToHide);
            timer.Start();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawString(title, new Font(Font, FontStyle.Bold), Brushes.Black, TitleRectangle);
            e.Graphics.DrawString(content, Font, ContentClickable ? Brushes.Blue : Brushes.Black, ContentRectangle);
            e.Graphics.DrawString(UrlText, Font, Brushes.Blue, UrlRectangle);
            e.Graphics.DrawString("x", Font, Brushes.Black, CloseRectangle.Location);
        }

        /// <summary>Raises the click event of the clickable area under the mouse.</summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Point point = e.Location;
            if (CloseClickable && CloseRectangle.Contains(point)) { CloseClick?.Invoke(this, EventArgs.Empty); Hide(); }
            else if (TitleClickable && TitleRectangle.Contains(point)) TitleClick?.Invoke(this, EventArgs.Empty);
            else if (ContentClickable && ContentRectangle.Contains(point)) ContentClick?.Invoke(this, EventArgs.Empty);
            else if (UrlClickable && UrlRectangle.Contains(point)) UrlClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
