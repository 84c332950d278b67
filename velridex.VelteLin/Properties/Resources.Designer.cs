namespace velridex.VelteLin.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("velridex.VelteLin.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static System.Drawing.Bitmap settings32px {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("settings32px", resourceCulture)));
            }
        }

        public static string Settings_Saved {
            get {
                return ResourceManager.GetString("Settings_Saved", resourceCulture);
            }
        }

        public static string Error_saving_settings {
            get {
                return ResourceManager.GetString("Error_saving_settings", resourceCulture);
            }
        }

        public static string Error_reading_settings_file__File_corrupt__deleted_or_user_unauthorized__Original_error__ {
            get {
                return ResourceManager.GetString("Error_reading_settings_file__File_corrupt__deleted_or_user_unauthorized__Original_error__", resourceCulture);
            }
        }

        public static string Error_validating_settings__Errormessage__ {
            get {
                return ResourceManager.GetString("Error_validating_settings__Errormessage__", resourceCulture);
            }
        }

        public static string Invalid_Jmeter_Path__Please_enter_a_correct_path_in_settings_ {
            get {
                return ResourceManager.GetString("Invalid_Jmeter_Path__Please_enter_a_correct_path_in_settings_", resourceCulture);
            }
        }

        public static string Invalid_Jmeter_Path__Path_is_too_long__please_move_jmeter_or_enter_a_correct_path_in_settings_ {
            get {
                return ResourceManager.GetString("Invalid_Jmeter_Path__Path_is_too_long__please_move_jmeter_or_enter_a_correct_path_in_settings_", resourceCulture);
            }
        }

        public static string Invalid_Jmeter_Path__Please_enter_a_correct_path_in_settings {
            get {
                return ResourceManager.GetString("Invalid_Jmeter_Path__Please_enter_a_correct_path_in_settings", resourceCulture);
            }
        }

        public static string Empty_jmeter_path {
            get {
                return ResourceManager.GetString("Empty_jmeter_path", resourceCulture);
            }
        }

        public static string Path_contains_invalid_characters {
            get {
                return ResourceManager.GetString("Path_contains_invalid_characters", resourceCulture);
            }
        }

        public static string Invalid_heapsize__Please_enter_a_correct_heap_size_ {
            get {
                return ResourceManager.GetString("Invalid_heapsize__Please_enter_a_correct_heap_size_", resourceCulture);
            }
        }

        public static string Save_settings_permanently_ {
            get {
                return ResourceManager.GetString("Save_settings_permanently_", resourceCulture);
            }
        }

        public static string ERROR__DragAndDropNoTextProperty {
            get {
                return ResourceManager.GetString("ERROR__DragAndDropNoTextProperty", resourceCulture);
            }
        }

        public static string Error_while_collecting_file__ {
            get {
                return ResourceManager.GetString("Error_while_collecting_file__", resourceCulture);
            }
        }

        public static string No_logs_found__ {
            get {
                return ResourceManager.GetString("No_logs_found__", resourceCulture);
            }
        }
    }
}
