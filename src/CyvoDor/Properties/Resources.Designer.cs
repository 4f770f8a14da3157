namespace CyvoDor.Properties {
    /// <summary>
    ///   Klasa zasobu wyszukiwania z determinowanym językiem itp.
    /// </summary>
    // Ta klasa została wygenerowana automatycznie za pomocą narzędzia StronglyTypedResourceBuilder
    // klasa za pośrednictwem narzędzia takiego jak ResGen lub Visual Studio.
    // Aby dodać lub usunąć członka, edytuj plik ResX, a następnie ponownie uruchom narzędzie ResGen
    // z opcją /str lub ponownie uruchom narzędzie Visual Studio.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Zwraca buforowane wystąpienie ResourceManager używane przez tę klasę.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CyvoDor.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Przesłania właściwość CurrentUICulture bieżącego wątku dla wszystkich
        ///   przypadków wyszukiwania zasobów za pomocą tej klasy zasobu wyszukiwania z określonym typem.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków ze schematem XAdES.
        /// </summary>
        internal static string _XAdESSchema {
            get {
                return ResourceManager.GetString("_XAdESSchema", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje lokalizowany zasób typu System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Certificate {
            get {
                object obj = ResourceManager.GetObject("Certificate", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Wyszukuje lokalizowany zasób typu System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap CRL_icon {
            get {
                object obj = ResourceManager.GetObject("CRL_icon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Wyszukuje lokalizowany zasób typu System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap quavelio {
            get {
                object obj = ResourceManager.GetObject("quavelio", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków z treścią umowy licencyjnej.
        /// </summary>
        internal static string Licence {
            get {
                return ResourceManager.GetString("Licence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków ze schematem listy TSL.
        /// </summary>
        internal static string tslSchema {
            get {
                return ResourceManager.GetString("tslSchema", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków ze schematem XAdES.
        /// </summary>
        internal static string XAdESSchema {
            get {
                return ResourceManager.GetString("XAdESSchema", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków ze schematem XML-DSig.
        /// </summary>
        internal static string XmlDSigCoreSchema {
            get {
                return ResourceManager.GetString("XmlDSigCoreSchema", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje zlokalizowany ciąg znaków z przestrzenią nazw XML.
        /// </summary>
        internal static string XmlNamespace {
            get {
                return ResourceManager.GetString("XmlNamespace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wyszukuje lokalizowany zasób typu System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap solnolix {
            get {
                object obj = ResourceManager.GetObject("solnolix", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
