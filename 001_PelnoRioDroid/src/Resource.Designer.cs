#pragma warning disable 1591

namespace PelnoRio.Droid {
	
	
	/// <summary>
	///  Werkstatt-App-spezifische Ressourcen
	///  Hier weitere Werkstatt-App-spezifische Ressourcen (wie Farben, o.ä.) hinzufügen
	/// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
        
        public partial class Styleable {
            
            private Styleable() {
            }
        }
        
        public partial class Color {
            
            // aapt resource value: 0x7f060000
            public const int colorPrimary = 2131099648;
            
            // aapt resource value: 0x7f060001
            public const int colorPrimaryDark = 2131099649;
            
            // aapt resource value: 0x7f060002
            public const int colorAccent = 2131099650;
            
            private Color() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7f0c0000
            public const int tabs = 2131492864;
            
            // aapt resource value: 0x7f0c0001
            public const int toolbar = 2131492865;
            
            private Layout() {
            }
        }
        
        public partial class String {
            
            // aapt resource value: 0x7f100000
            public const int app_name = 2131755008;
            
            private String() {
            }
        }
        
        public partial class Style {
            
            // aapt resource value: 0x7f110000
            public const int AppTheme = 2131820544;
            
            // aapt resource value: 0x7f110001
            public const int AppTheme_Splash = 2131820545;
            
            private Style() {
            }
        }
        
        public class Xml {
            
            // aapt resource value: 0x7f120000
            public const int filepaths = 2131886080;
            
            // aapt resource value: 0x7f120001
            public const int image_share_filepaths = 2131886081;
            
            // aapt resource value: 0x7f120002
            public const int standalone_badge = 2131886082;
            
            // aapt resource value: 0x7f120003
            public const int standalone_badge_gravity_bottom_end = 2131886083;
            
            // aapt resource value: 0x7f120004
            public const int standalone_badge_gravity_bottom_start = 2131886084;
            
            // aapt resource value: 0x7f120005
            public const int standalone_badge_gravity_top_start = 2131886085;
            
            // aapt resource value: 0x7f120006
            public const int standalone_badge_offset = 2131886086;
            
            // aapt resource value: 0x7f120007
            public const int xamarin_essentials_fileprovider_file_paths = 2131886087;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
