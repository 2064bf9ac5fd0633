namespace SqlMyTunesiTunes.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up the images of Resources.resx.
    /// </summary>
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SqlMyTunesiTunes.Properties.Resources", typeof(Resources).Assembly);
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

        internal static System.Drawing.Bitmap Wrench {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Wrench", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap Trash {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Trash", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap Exit {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Exit", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap Database {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Database", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap Undo {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Undo", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap Disaster {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Disaster", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap Script {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Script", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap Erase {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Erase", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap Up {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Up", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap Down {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Down", resourceCulture)));
            }
        }

        internal static System.Drawing.Bitmap btn_buynowCC_LG {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("btn_buynowCC_LG", resourceCulture)));
            }
        }
    }
}
