namespace Signals_Basic {
    /// <summary>
    ///   A strongly-typed resource class for the Zenlalix area's panel data (Zenlalix.resx).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Zenlalix {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Zenlalix() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Signals_Basic.Zenlalix", typeof(Zenlalix).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
