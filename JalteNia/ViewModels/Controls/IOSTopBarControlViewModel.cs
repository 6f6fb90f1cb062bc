/*
 * Exposes the device's status bar height, and whether it is non-zero, as bindable properties for
 * the iOS top bar control. Both getters recompute from SOMEnterprise.Device on every read, so any
 * value set through a setter is replaced at the next read. OrientationChanged only raises change
 * notifications so that bindings read the values afresh.
 */
using SOMobileEnterprise.Models;

using Xamarin.Forms;

namespace JalteNia.ViewModels.Controls
{
    public class IOSTopBarControlViewModel : ObservableObject
    {
        #region Constructor

        public IOSTopBarControlViewModel()
        {
        }

        #endregion Constructor
        #region Properties

        private bool _showIOSStatusBarBackColor;
        public bool ShowIOSStatusBarBackColor
        {
            get
            {
                // Reads IOSStatusBarHeight, so the height is recomputed as well: a reported height
                // of 20 gives true, and 0 gives false.
                _showIOSStatusBarBackColor = IOSStatusBarHeight.Value > 0;
                return _showIOSStatusBarBackColor;
            }
            set
            {
                _showIOSStatusBarBackColor = value;
                RaisePropertyChangedEvent("ShowIOSStatusBarBackColor");
            }
        }

        private GridLength _iOSStatusBarHeight;
        public GridLength IOSStatusBarHeight
        {
            get
            {
                _iOSStatusBarHeight = SOMEnterprise.Device.GetStatusBarHeight();
                return _iOSStatusBarHeight;
            }
            set
            {
                _iOSStatusBarHeight = value;
                RaisePropertyChangedEvent("IOSStatusBarHeight");
            }
        }
        #endregion Properties

        #region Public Methods
        public void OrientationChanged()
        {
            var temp = ShowIOSStatusBarBackColor;         //to force this variable to update
            RaisePropertyChangedEvent("ShowIOSStatusBarBackColor");
            RaisePropertyChangedEvent("IOSStatusBarHeight");
        }

        #endregion Public Methods

    }
}
