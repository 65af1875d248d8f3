namespace FennoRa.Schedule.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class C1_Schedule_MiscStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        private static global::System.Globalization.CultureInfo lastUsedCulture;

        public C1_Schedule_MiscStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null) || lastUsedCulture != global::System.Globalization.CultureInfo.CurrentUICulture)
                {
                    global::System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    global::System.Resources.ResourceManager tmpResourceMan = C1.Util.Localization.C1Localizer.GetLocalizedResourceManager(assembly, "C1.Schedule.MiscStrings");
                    if (tmpResourceMan == null)
                    {
                        tmpResourceMan = new global::System.Resources.ResourceManager("FennoRa.Schedule.Resources.C1.Schedule.MiscStrings", typeof(C1_Schedule_MiscStrings).Assembly);
                    }
                    resourceMan = tmpResourceMan;
                    lastUsedCulture = global::System.Globalization.CultureInfo.CurrentUICulture;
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
        
        public static string Daily {
            get {
                return ResourceManager.GetString("Daily", resourceCulture);
            }
        }
        
        public static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }
        
        public static string EmptyGroupName {
            get {
                return ResourceManager.GetString("EmptyGroupName", resourceCulture);
            }
        }
        
        public static string EveryNDay {
            get {
                return ResourceManager.GetString("EveryNDay", resourceCulture);
            }
        }
        
        public static string EveryNMonth {
            get {
                return ResourceManager.GetString("EveryNMonth", resourceCulture);
            }
        }
        
        public static string EveryNMonthOnTheNWeekday {
            get {
                return ResourceManager.GetString("EveryNMonthOnTheNWeekday", resourceCulture);
            }
        }
        
        public static string EveryNWeek {
            get {
                return ResourceManager.GetString("EveryNWeek", resourceCulture);
            }
        }
        
        public static string First {
            get {
                return ResourceManager.GetString("First", resourceCulture);
            }
        }
        
        public static string Fourth {
            get {
                return ResourceManager.GetString("Fourth", resourceCulture);
            }
        }
        
        public static string IncorrectPattern {
            get {
                return ResourceManager.GetString("IncorrectPattern", resourceCulture);
            }
        }
        
        public static string Last {
            get {
                return ResourceManager.GetString("Last", resourceCulture);
            }
        }
        
        public static string Monthly {
            get {
                return ResourceManager.GetString("Monthly", resourceCulture);
            }
        }
        
        public static string MonthlyOnTheNWeekday {
            get {
                return ResourceManager.GetString("MonthlyOnTheNWeekday", resourceCulture);
            }
        }

        public static string NextAppointment
        {
            get
            {
                return ResourceManager.GetString("NextAppointment", resourceCulture);
            }
        }

        public static string MoreAppointments
        {
            get
            {
                return ResourceManager.GetString("MoreAppointments", resourceCulture);
            }
        }
        
        public static string OnWorkingDays {
            get {
                return ResourceManager.GetString("OnWorkingDays", resourceCulture);
            }
        }
        
        public static string PreviousAppointment {
            get {
                return ResourceManager.GetString("PreviousAppointment", resourceCulture);
            }
        }
        
        public static string Second {
            get {
                return ResourceManager.GetString("Second", resourceCulture);
            }
        }
        
        public static string Since {
            get {
                return ResourceManager.GetString("Since", resourceCulture);
            }
        }
        
        public static string SinceNTimes {
            get {
                return ResourceManager.GetString("SinceNTimes", resourceCulture);
            }
        }
        
        public static string SinceUntil {
            get {
                return ResourceManager.GetString("SinceUntil", resourceCulture);
            }
        }
        
        public static string Third {
            get {
                return ResourceManager.GetString("Third", resourceCulture);
            }
        }

        public static string Weekday
        {
            get
            {
                return ResourceManager.GetString("Weekday", resourceCulture);
            }
        }

        public static string Weekend {
            get {
                return ResourceManager.GetString("Weekend", resourceCulture);
            }
        }
        
        public static string Weekly {
            get {
                return ResourceManager.GetString("Weekly", resourceCulture);
            }
        }
        
        public static string Yearly {
            get {
                return ResourceManager.GetString("Yearly", resourceCulture);
            }
        }
        
        public static string YearlyNth {
            get {
                return ResourceManager.GetString("YearlyNth", resourceCulture);
            }
        }
    }
}
