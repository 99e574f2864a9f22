using System.Windows.Forms;

namespace tnpApp
{
    /// <summary>
    /// Interface for notification window display effects
    /// </summary>
    public interface NotifyEffect
    {
        void initEffect(Form target);
        bool performInFxStep(Form target);
        bool performOutFxStep(Form target);
    }
}
