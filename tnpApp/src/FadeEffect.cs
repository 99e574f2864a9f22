/*
 * Fades a form in from fully transparent and back out by changing its Opacity a fixed amount each
 * step, returning true once the end value is reached.
 */
namespace tnpApp {
    using System.Windows.Forms;
    
    public class FadeEffect : NotifyEffect {
        protected static float RAMP_INCREMENT = 0.07f;
        protected static float RAMP_DECREMENT = 0.04f;

        public FadeEffect() { }

        public void initEffect(Form target) {
            target.Opacity = 0.0f;
            target.Show();
        }

        public bool performInFxStep(Form target) {
            // At 0.07 per step full opacity takes about 15 steps; fading out at 0.04 takes about
            // 25.
            target.Opacity += RAMP_INCREMENT;
            if(target.Opacity >= 1.0f) {
                return true;
            }
            return false;
        }

        public bool performOutFxStep(Form target) {
            target.Opacity -= RAMP_DECREMENT;
            if(target.Opacity <= 0.0f) {
                return true;
            }
            return false;
        }
    }

}
