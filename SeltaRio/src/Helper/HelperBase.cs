/*
 * Gives every helper one shared TargetManager: the first read of the protected property caches
 * TargetManager.Instance in a static field that all subclasses then use.
 */
using SeltaRio.Utility.Attributes;

namespace SeltaRio.Helper
{
    public abstract class HelperBase
    {
        private static TargetManager _targetManager;
        protected static TargetManager TargetManager
        {
            get
            {
                if(_targetManager == null)
                {
                    _targetManager = TargetManager.Instance;
                }
                return _targetManager;
            }
        }

        protected HelperBase() { }
    }
}
