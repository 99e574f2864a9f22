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
        /// The target is where NotificationPopupWnd.setLocation has just put the popup, as its
        /// displayForm places it before the effect starts. The slide starts just beyond the nearer
        /// edge of the working area, above it for the top locations and below it for the bottom
        /// ones, and moves yStep pixels a step towards the target. Centre starts on its target
        /// and does not move.
        /// </summary>
        private void initStartEndPoints()
        {
            int height = targetForm.DesktopBounds.Height;

            targetPoint = targetForm.DesktopLocation;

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
