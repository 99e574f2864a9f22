using System;
using System.Windows.Forms;
using System.Drawing;

namespace tnpApp
{
    public partial class SlideEffect
    {
        /// <summary>
        /// The location is fixed for the life of the effect, so a new effect is made whenever the
        /// display location changes.
        /// </summary>
        public SlideEffect(NotificationPopupWnd.NotifyLocation location)
        {
            this.location = location;
        }

        /// <summary>
        /// The target is where NotificationPopupWnd.setLocation puts the popup. The slide starts
        /// just beyond the nearer edge of the working area, above it for the top locations and
        /// below it for the bottom ones, and moves yStep pixels a step towards the target. Centre
        /// starts on its target and does not move.
        /// </summary>
        private void initStartEndPoints()
        {
            int width = targetForm.DesktopBounds.Width;
            int height = targetForm.DesktopBounds.Height;

            switch (location)
            {
                case NotificationPopupWnd.NotifyLocation.TopLeft:
                    targetPoint = new Point(workingArea.Left, workingArea.Top);
                    break;
                case NotificationPopupWnd.NotifyLocation.TopRight:
                    targetPoint = new Point(workingArea.Right - width - 1, workingArea.Top);
                    break;
                case NotificationPopupWnd.NotifyLocation.BottomLeft:
                    targetPoint = new Point(workingArea.Left, workingArea.Bottom - height - 1);
                    break;
                case NotificationPopupWnd.NotifyLocation.Centre:
                    targetPoint = new Point(workingArea.Left + (workingArea.Width - width) / 2, workingArea.Top + (workingArea.Height - height) / 2);
                    break;
                default:
                    targetPoint = new Point(workingArea.Right - width - 1, workingArea.Bottom - height - 1);
                    break;
            }

            if (location == NotificationPopupWnd.NotifyLocation.TopLeft || location == NotificationPopupWnd.NotifyLocation.TopRight)
            {
                startPoint = new Point(targetPoint.X, workingArea.Top - height);
                yDirection = yStep;
            }
            else if (location == NotificationPopupWnd.NotifyLocation.Centre)
            {
                startPoint = targetPoint;
                yDirection = 0;
            }
            else
            {
                startPoint = new Point(targetPoint.X, workingArea.Bottom);
                yDirection = -yStep;
            }
        }
    }
}
