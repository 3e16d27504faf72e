/*
 * Abstract UserControl base that adds nothing beyond its empty constructor.
 */
using System.Windows.Controls;

namespace SeltaRio.Controls.Base
{
    public abstract class ControlBase : UserControl
    {
        public ControlBase() {}
    }
}
