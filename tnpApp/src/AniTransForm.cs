/*
 * Shows a form as a notification that pops up without taking focus and runs a timer-driven cycle:
 * effect in, hold, effect out, hide. displayForm lets the current NotifyEffect prepare the form,
 * puts the form on top and starts a 50 ms timer. Each tick moves a four-state machine forward. It
 * calls the effect's in-step until that reports done, then counts hold ticks while the mouse is
 * outside the form, then calls the out-step until done and hides. Subclasses reach the mouse flag,
 * counters and state through protected properties, and can build a window Region from a bitmap
 * with calcRegion.
 */
namespace tnpApp {

    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    public class AniTransForm : Form {

        /// <summary>
        /// displayForm enters DisplayIn, the tick handler walks on through Shown and DisplayOut to
        /// Hidden, and hideForm forces Hidden from any state.
        /// </summary>
        protected enum DisplayState {
            Hidden = 0,
            DisplayIn = 1,
            Shown = 2,
            DisplayOut = 3,
        }

        /// <summary>
        /// Timer interval in milliseconds during animation; hold times are stored as counts of
        /// these ticks.
        /// </summary>
        protected static int TIMER_TICK = 50;
        protected static int MIN_TIMEOUT = 1500;
        private const  int HWND_TOPMOST = -1;
        private const  int SWP_NOACTIVATE = 0x0010;
        private const  int SW_SHOWNOACTIVATE = 4;

        private NotifyEffect currentEffect;
        
        // The number of Timer ticks that have occured.
        private int displayTicks;

        // Timer that controls the progress of the animation.
        private Timer displayTimer;

        [DllImport("user32.dll")]
        protected static extern bool ShowWindow(IntPtr hWnd, int flags);

        [DllImport("user32.dll")]
        protected static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter,
                                          int X, int Y, int cx, int cy, uint uFlags);

        // The number of Timer ticks to hold the window while the mouse is over it.
        private int staticTicks = 40;

        // Does the mouse cursor lie over the window?
        private bool mouseInWindow;

        // The current animation state.
        private DisplayState currentDisplayState;
        
        public AniTransForm() {
            Visible = false;
            currentEffect = null;
            displayTimer = new Timer();
            displayTimer.Interval = 5000;               // 5 seconds  Start interval
            displayTimer.Tick += new EventHandler(displayTimer_Tick); // Function to call
        }

        // This property, takes the type of notification "animation style" to use..
        public NotifyEffect Effect {
            get {
                return currentEffect;
            }
            set {
                currentEffect = value;
            }
        }

        public int DisplayTimeSeconds {
            set {
                if(value < 1) {
                    return;
                }
                // Converts seconds to hold ticks, so 3 seconds gives 3000 / 50 = 60 ticks; values
                // below 1 are ignored and the previous count stays, 40 ticks (2 seconds) by
                // default.
                staticTicks = (value * 1000) / TIMER_TICK;
            }
        }

        protected bool MouseInWindow {
            get {
                return mouseInWindow;
            }
            set {
                mouseInWindow = value;
            }
        }

        protected int StaticTicks {
            get {
                return staticTicks;
            }
            set {
                staticTicks = value;
            }
        }

        protected int DisplayTicks {
            get {
                return displayTicks;
            }
            set {
                displayTicks = value;
            }
        }

        protected DisplayState CurrentDisplayState {
            get {
                return currentDisplayState;
            }
            set {
                currentDisplayState = value;
            }
        }

        protected override void Dispose(bool disposing) {
            if(displayTimer != null) {
                displayTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Shows and at once hides the form so its window exists before displayForm is first
        /// called.
        /// </summary>
        public virtual void initFormHandle() {
            Show();
            Hide();
        }

        public virtual void displayForm() {
            // Without an effect the NullEffect is used, which shows the form on the first tick and
            // hides it on the first out tick.
            if(currentEffect == null) {
                currentEffect = new NullEffect();
            }
            currentEffect.initEffect(this);
            // Switches the timer from its 5-second start interval to the animation tick and
            // restarts the hold counter.
            displayTimer.Interval = TIMER_TICK;
            displayTicks = 0;
            // Places the form above non-topmost windows at its current position and size without
            // activating it, then shows it without taking focus, so the active window keeps its
            // input.
            SetWindowPos(this.Handle, HWND_TOPMOST, this.DesktopLocation.X, this.DesktopLocation.Y, Width, Height, SWP_NOACTIVATE);
            ShowWindow (this.Handle, SW_SHOWNOACTIVATE);

            currentDisplayState = DisplayState.DisplayIn;

            displayTimer.Start();
        }

        /// <summary>
        /// The timer is stopped before hiding so no later tick runs an effect step on the hidden
        /// form; Invalidate and Update then force a repaint.
        /// </summary>
        public virtual void hideForm() {
            displayTimer.Stop();
            currentDisplayState = DisplayState.Hidden;
            Hide();
            Invalidate();
            Update();
        }

        /// <summary>
        /// The checks are separate ifs, not else-if, so one tick can pass through several states:
        /// with NullEffect the in-step returns true and the same tick already counts the first hold
        /// tick.
        /// </summary>
        private void displayTimer_Tick(object sender, EventArgs e) {
            if(currentDisplayState == DisplayState.Hidden) {
                return;
            }
            if(currentDisplayState == DisplayState.DisplayIn 
                && currentEffect.performInFxStep(this)
            ){
                currentDisplayState = DisplayState.Shown;
            }
            if(currentDisplayState == DisplayState.Shown) {
                // While the mouse is over the form the counter is reset each tick, so the full
                // hold restarts when it leaves; with 40 hold ticks the out effect starts 2 seconds
                // after the mouse leaves.
                if(mouseInWindow) {
                    displayTicks = 0;
                }else {
                    displayTicks++;
                    if(displayTicks >= staticTicks) {
                        currentDisplayState = DisplayState.DisplayOut;
                        displayTicks = 0;
                    }
                }
            }
            if(currentDisplayState == DisplayState.DisplayOut 
                && currentEffect.performOutFxStep(this)
            ) {
                currentDisplayState = DisplayState.Hidden;
                displayTimer.Stop();
                // hideForm stops the timer again and repaints, so the state ends Hidden either
                // way.
                hideForm();
            }
            Update();
        }

        /// <summary>
        /// Builds a window region from a bitmap. In columns 0 to 7 and from 240 to the image width,
        /// every pixel whose ARGB differs from the transparency colour is added as a 1-pixel
        /// square. The block from x 8 to 239 and y 0 to 109 is added whole without checking pixels.
        /// Because ToArgb is compared, alpha must match too.
        /// </summary>
        protected Region calcRegion(Bitmap img, Color transparency) {

            GraphicsPath gp = new GraphicsPath();

            GraphicsUnit units = GraphicsUnit.Pixel;
            RectangleF bounds = img.GetBounds(ref units);
            int width = Convert.ToInt32(bounds.Width);
            int height = Convert.ToInt32(bounds.Height);

            //this opens the whole area inside the form (by adding a hole, in fact, opening it) explaining why it's so short, 
            gp.AddRectangle(new Rectangle(8, 0, 232, 110));  
            
            // Trace left to right for the first eight pixels in each row.
            int row, column;
            for(row = 0; row < height; row++) {
                for(column = 0; column < 8; column++) {
                    // The bitmap must be at least 8 pixels wide here, or GetPixel is asked for a
                    // column outside the image.
                    Color c = img.GetPixel(column, row);
                    if(c.ToArgb() != transparency.ToArgb()) {
                        gp.AddRectangle(new Rectangle(column, row, 
                                                      1, 1));
                    }
                }
            }
           
            // Trace left to right for pixels 240 to the width in each row. 
            for(row = 0; row < height; row++) {
                for(column = 240; column < width; column++) {
                    Color c = img.GetPixel(column, row);
                    if (c.ToArgb() != transparency.ToArgb()) {
                        gp.AddRectangle(new Rectangle(column, row, 
                                                      1, 1));
                    }
                }
            }

            // The path is disposed once the Region is built; the caller gets the Region and must
            // dispose it.
            Region rg = new Region(gp);
            gp.Dispose();
            return rg;
        }

        /// <summary>
        /// Fallback with no animation: each step finishes at once, so showing and hiding each take
        /// a single tick.
        /// </summary>
        protected class NullEffect : NotifyEffect {
            public NullEffect() {}
            public void initEffect(Form target) {
                target.Hide();
            }

            public bool performInFxStep(Form target) {
                target.Show();
                return true;
            }

            public bool performOutFxStep(Form target) {
                target.Hide();
                return true;
            }
        }

    }
}
