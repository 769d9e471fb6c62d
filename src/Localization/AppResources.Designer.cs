namespace AlsaNex.Localization
{
    using System.Reflection;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlsaNex.Localization.AppResources", typeof(AppResources).GetTypeInfo().Assembly);
					resourceMan = temp;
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

        public static string AddPhotosTitle => ResourceManager.GetString("AddPhotosTitle", resourceCulture);
        public static string ApproveCatch => ResourceManager.GetString("ApproveCatch", resourceCulture);
        public static string AverageLength => ResourceManager.GetString("AverageLength", resourceCulture);
        public static string AverageWeight => ResourceManager.GetString("AverageWeight", resourceCulture);
        public static string Cancel => ResourceManager.GetString("Cancel", resourceCulture);
        public static string ChoosePicker => ResourceManager.GetString("ChoosePicker", resourceCulture);
        public static string Cloudy => ResourceManager.GetString("Cloudy", resourceCulture);
        public static string Confirm => ResourceManager.GetString("Confirm", resourceCulture);
        public static string ConnectionError => ResourceManager.GetString("ConnectionError", resourceCulture);
        public static string Count => ResourceManager.GetString("Count", resourceCulture);
        public static string CustomInvitationcodeAlreadyExist => ResourceManager.GetString("CustomInvitationcodeAlreadyExist", resourceCulture);
        public static string Delete => ResourceManager.GetString("Delete", resourceCulture);
        public static string DisqualifyCatch => ResourceManager.GetString("DisqualifyCatch", resourceCulture);
        public static string DontConnect => ResourceManager.GetString("DontConnect", resourceCulture);
        public static string East => ResourceManager.GetString("East", resourceCulture);
        public static string Edit => ResourceManager.GetString("Edit", resourceCulture);
        public static string Failed => ResourceManager.GetString("Failed", resourceCulture);
        public static string Firstname => ResourceManager.GetString("Firstname", resourceCulture);
        public static string JoinChallengeError => ResourceManager.GetString("JoinChallengeError", resourceCulture);
        public static string JoinChallengeErrorNotExist => ResourceManager.GetString("JoinChallengeErrorNotExist", resourceCulture);
        public static string JoinMessageOk => ResourceManager.GetString("JoinMessageOk", resourceCulture);
        public static string Lastname => ResourceManager.GetString("Lastname", resourceCulture);
        public static string Latest => ResourceManager.GetString("Latest", resourceCulture);
        public static string Length => ResourceManager.GetString("Length", resourceCulture);
        public static string LogoutHeadline => ResourceManager.GetString("LogoutHeadline", resourceCulture);
        public static string LogoutQuestion => ResourceManager.GetString("LogoutQuestion", resourceCulture);
        public static string Map => ResourceManager.GetString("Map", resourceCulture);
        public static string MapFilterText => ResourceManager.GetString("MapFilterText", resourceCulture);
        public static string MaxLength => ResourceManager.GetString("MaxLength", resourceCulture);
        public static string MaxWeight => ResourceManager.GetString("MaxWeight", resourceCulture);
        public static string Missing => ResourceManager.GetString("Missing", resourceCulture);
        public static string Mylog => ResourceManager.GetString("Mylog", resourceCulture);
        public static string NeedLocationText => ResourceManager.GetString("NeedLocationText", resourceCulture);
        public static string NeedLocationTitle => ResourceManager.GetString("NeedLocationTitle", resourceCulture);
        public static string New => ResourceManager.GetString("New", resourceCulture);
        public static string No => ResourceManager.GetString("No", resourceCulture);
        public static string NoRegisteredCatch => ResourceManager.GetString("NoRegisteredCatch", resourceCulture);
        public static string North => ResourceManager.GetString("North", resourceCulture);
        public static string NoWeatherData => ResourceManager.GetString("NoWeatherData", resourceCulture);
        public static string Ok => ResourceManager.GetString("Ok", resourceCulture);
        public static string Oops => ResourceManager.GetString("Oops", resourceCulture);
        public static string PartlyCloud => ResourceManager.GetString("PartlyCloud", resourceCulture);
        public static string Password => ResourceManager.GetString("Password", resourceCulture);
        public static string PasswordLengthInfo => ResourceManager.GetString("PasswordLengthInfo", resourceCulture);
        public static string PasswordUpdated => ResourceManager.GetString("PasswordUpdated", resourceCulture);
        public static string Pcs => ResourceManager.GetString("Pcs", resourceCulture);
        public static string ProfileUpdated => ResourceManager.GetString("ProfileUpdated", resourceCulture);
        public static string RegCatchSavedSuccess => ResourceManager.GetString("RegCatchSavedSuccess", resourceCulture);
        public static string RegEnterLength => ResourceManager.GetString("RegEnterLength", resourceCulture);
        public static string RegEnterWeight => ResourceManager.GetString("RegEnterWeight", resourceCulture);
        public static string RegValidationErrorLength => ResourceManager.GetString("RegValidationErrorLength", resourceCulture);
        public static string RegValidationErrorWeight => ResourceManager.GetString("RegValidationErrorWeight", resourceCulture);
        public static string SaveCatchErrorConnection => ResourceManager.GetString("SaveCatchErrorConnection", resourceCulture);
        public static string SaveCatchErrorUnknown => ResourceManager.GetString("SaveCatchErrorUnknown", resourceCulture);
        public static string ShareMessageDownload => ResourceManager.GetString("ShareMessageDownload", resourceCulture);
        public static string ShareMessageJointWithCode => ResourceManager.GetString("ShareMessageJointWithCode", resourceCulture);
        public static string ShareMessageStart => ResourceManager.GetString("ShareMessageStart", resourceCulture);
        public static string ShareMessagTitle => ResourceManager.GetString("ShareMessagTitle", resourceCulture);
        public static string ShowDetails => ResourceManager.GetString("ShowDetails", resourceCulture);
        public static string ShowResult => ResourceManager.GetString("ShowResult", resourceCulture);
        public static string SignupWithApple => ResourceManager.GetString("SignupWithApple", resourceCulture);
        public static string South => ResourceManager.GetString("South", resourceCulture);
        public static string Success => ResourceManager.GetString("Success", resourceCulture);
        public static string Sunshine => ResourceManager.GetString("Sunshine", resourceCulture);
        public static string Top2Length => ResourceManager.GetString("Top2Length", resourceCulture);
        public static string Top2Weight => ResourceManager.GetString("Top2Weight", resourceCulture);
        public static string Top3Length => ResourceManager.GetString("Top3Length", resourceCulture);
        public static string Top3Weight => ResourceManager.GetString("Top3Weight", resourceCulture);
        public static string Top4Length => ResourceManager.GetString("Top4Length", resourceCulture);
        public static string Top4Weight => ResourceManager.GetString("Top4Weight", resourceCulture);
        public static string Top5Length => ResourceManager.GetString("Top5Length", resourceCulture);
        public static string Top5Weight => ResourceManager.GetString("Top5Weight", resourceCulture);
        public static string Top6Length => ResourceManager.GetString("Top6Length", resourceCulture);
        public static string Top6Weight => ResourceManager.GetString("Top6Weight", resourceCulture);
        public static string Top7Length => ResourceManager.GetString("Top7Length", resourceCulture);
        public static string Top7Weight => ResourceManager.GetString("Top7Weight", resourceCulture);
        public static string Top8Length => ResourceManager.GetString("Top8Length", resourceCulture);
        public static string Top8Weight => ResourceManager.GetString("Top8Weight", resourceCulture);
        public static string Total => ResourceManager.GetString("Total", resourceCulture);
        public static string TotalCount => ResourceManager.GetString("TotalCount", resourceCulture);
        public static string Validation => ResourceManager.GetString("Validation", resourceCulture);
        public static string Weight => ResourceManager.GetString("Weight", resourceCulture);
        public static string West => ResourceManager.GetString("West", resourceCulture);
        public static string Yes => ResourceManager.GetString("Yes", resourceCulture);
        public static string FishingForecastHeadline => ResourceManager.GetString("FishingForecastHeadline", resourceCulture);
        public static string OnBoardingSubHeadline => ResourceManager.GetString("OnBoardingSubHeadline", resourceCulture);
        public static string Share => ResourceManager.GetString("Share", resourceCulture);
        public static string Hide => ResourceManager.GetString("Hide", resourceCulture);
        public static string LoginFailed => ResourceManager.GetString("LoginFailed", resourceCulture);
        public static string InvalidEmail => ResourceManager.GetString("InvalidEmail", resourceCulture);
        public static string PasswordsNotEqual => ResourceManager.GetString("PasswordsNotEqual", resourceCulture);
        public static string EmailAlreadyExists => ResourceManager.GetString("EmailAlreadyExists", resourceCulture);
    }
}
