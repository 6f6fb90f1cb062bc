#pragma warning disable 1591

namespace JalteNia.Droid {
    
    
    public partial class Resource {
        /// <summary>
        /// Auxiliary class to hold references to defined styleables
        /// </summary>
        public partial class Styleable {
            
            private Styleable() {
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.0.5")]
        public partial class Xml {
            
            // aapt resource value: 0x7f0d0000
            public const int appcenter_backup_rule = 2131820544;
            
            // aapt resource value: 0x7f0d0001
            public const int file_paths = 2131820545;
            
            // aapt resource value: 0x7f0d0002
            public const int image_share_filepaths = 2131820546;
            
            // aapt resource value: 0x7f0d0003
            public const int standalone_badge = 2131820547;
            
            // aapt resource value: 0x7f0d0004
            public const int standalone_badge_gravity_bottom_end = 2131820548;
            
            // aapt resource value: 0x7f0d0005
            public const int standalone_badge_gravity_bottom_start = 2131820549;
            
            // aapt resource value: 0x7f0d0006
            public const int standalone_badge_gravity_top_start = 2131820550;
            
            // aapt resource value: 0x7f0d0007
            public const int standalone_badge_offset = 2131820551;
            
            // aapt resource value: 0x7f0d0008
            public const int xamarin_essentials_fileprovider_file_paths = 2131820552;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
