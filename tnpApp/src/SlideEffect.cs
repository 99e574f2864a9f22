/*
 * Slides a notification form vertically from a start point to a target point, one precomputed
 * position per call. initEffect resets the step cursor, rebuilds the position table if the desktop
 * working area changed, and puts the form at the start point. The caller then repeats
 * performInFxStep until it returns true, and later performOutFxStep until it returns true. Both
 * share currentStep, so the out pass walks the same table backwards from where the in pass
 * stopped.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace tnpApp
{
    public partial class SlideEffect : NotifyEffect
    {
        protected NotificationPopupWnd.NotifyLocation location = NotificationPopupWnd.NotifyLocation.BottomRight;
        protected Screen primaryScreen;
        protected Point targetPoint;
        protected Point startPoint;

        protected Rectangle workingArea;
        protected Point[] effectYVals;
        protected static int xStep = 0;
        protected static int yStep = 5;
        protected int currentStep;
        protected int yDirection = 0;

        protected Form targetForm;

        private void initialiseEffectData()
        {
            // The table is rebuilt only when the working area of the screen at (0,0) differs from
            // the cached one; otherwise the previous points and table are kept.
            if (workingArea == Screen.GetWorkingArea(new System.Drawing.Point(0, 0)))
                return;

            workingArea = Screen.GetWorkingArea(new System.Drawing.Point(0, 0));

            initStartEndPoints();

            // allocate the array;
            int arraySize = Math.Abs(targetPoint.Y - startPoint.Y) / yStep;
            effectYVals = new Point[arraySize];

            for (int i = 0; i < arraySize; i++)
            {
                effectYVals[i].Y = startPoint.Y + (i * yDirection);
                effectYVals[i].X = startPoint.X;
            }
        }

        public void initEffect(Form target)
        {
            target.Opacity = 1d;
            targetForm = target;
            currentStep = 0;

            initialiseEffectData();
            target.DesktopLocation = startPoint;
        }

        public bool performInFxStep(Form target)
        {
            // if screen can't be located, display in centre
            if (location == NotificationPopupWnd.NotifyLocation.Centre)
            {
                return true;
            }

            if (currentStep >= effectYVals.Length)
            {
                // Clamping to the last index makes the out pass begin at the final table entry;
                // with an empty table this leaves -1, and the out pass ends on its first call.
                currentStep = effectYVals.Length - 1;
                target.DesktopLocation = targetPoint;
                return true;
            }
            target.DesktopLocation = effectYVals[currentStep++];
            target.Invalidate(true);
            target.Refresh();
            return false;
        }

        public bool performOutFxStep(Form target)
        {
            // if screen can't be located, display in centre
            if (location == NotificationPopupWnd.NotifyLocation.Centre)
            {
                return true;
            }

            if (currentStep <= 0)
            {
                currentStep = 0;
                target.DesktopLocation = startPoint;
                return true;
            }
            // Post-decrement visits indices from the last down to 1; index 0 is never shown
            // because the final call puts the form at startPoint instead.
            target.DesktopLocation = effectYVals[currentStep--];
            target.Invalidate(true);
            target.Refresh();
            return false;
        }
    }
}
