namespace Signals_Basic.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Signals_Basic.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Bitmap accept {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("accept", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap acceptable {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("acceptable", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap add {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("add", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap arrow_out {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("arrow_out", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap arrow_redo {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("arrow_redo", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap arrow_switch {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("arrow_switch", resourceCulture)));
            }
        }
        
        internal static global::System.IO.UnmanagedMemoryStream bell {
            get {
                return ResourceManager.GetStream("bell", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap book {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("book", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap book_open {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("book_open", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap bullet_go {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("bullet_go", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap cog {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("cog", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap cross {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("cross", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap delete {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("delete", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap dir_left {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("dir_left", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap dir_right {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("dir_right", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap disk {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("disk", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap down_arrow_ {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("down_arrow_", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap eye {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("eye", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap folder_page1 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("folder_page1", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap grab {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("grab", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap hand {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("hand", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap information {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("information", resourceCulture)));
            }
        }
        
        /// <summary>
        ///   The interface texts as the XML that LocalizationAgent reads: &lt;Language code="en"&gt;&lt;Item id="N"&gt;text&lt;/Item&gt;...
        /// </summary>
        internal static string language {
            get {
                return ResourceManager.GetString("language", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap left_arrow_large {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("left_arrow_large", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap link {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("link", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap link_break {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("link_break", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap magnifier {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("magnifier", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap money {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("money", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap number {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("number", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap page_white_text {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("page_white_text", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap pencil {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("pencil", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap person {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("person", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap right_arrow_large {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("right_arrow_large", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap severe {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("severe", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap severe_sm {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("severe_sm", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap small_arrow_down {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("small_arrow_down", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap small_arrow_up {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("small_arrow_up", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap sound {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sound", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap sound_0 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sound_0", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap sound_1 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sound_1", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap sound_2 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sound_2", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap sound_3 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sound_3", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap technician1 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("technician1", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap technician_is_gone {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("technician_is_gone", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap telephone {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("telephone", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap up_arrow {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("up_arrow", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap warning {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("warning", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap weather_sun {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("weather_sun", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap wrench {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("wrench", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap zoom_in {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("zoom_in", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap zoom_out {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("zoom_out", resourceCulture)));
            }
        }
    }
}
