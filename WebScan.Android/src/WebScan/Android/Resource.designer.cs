#pragma warning disable 1591
// Resource ids of the app, kept by hand as classic Xamarin.Android projects keep Resource.designer.cs.

namespace WebScan.Android
{
	public partial class Resource
	{
		public partial class Dimension
		{
			public const int abc_edit_text_inset_bottom_material = 2131099648;
		}

		public partial class Drawable
		{
			public const int ic_flash = 2131165184;
			public const int ic_flash_off = 2131165185;
			public const int ic_flash_on = 2131165186;
		}

		public partial class Id
		{
			public const int BackButton = 2131230720;
			public const int btCancel = 2131230721;
			public const int CameraView = 2131230722;
			public const int CaptureFrame = 2131230723;
			public const int CaptureFrameDecoration = 2131230724;
			public const int ConfirmationPage = 2131230725;
			public const int ConfirmationProgressBar = 2131230726;
			public const int ForgotPasswordButton = 2131230727;
			public const int fragment_container = 2131230728;
			public const int ivFlash = 2131230729;
			public const int ivSwitch = 2131230730;
			public const int LoginButton = 2131230731;
			public const int LogoutButton = 2131230732;
			public const int mlGroup = 2131230733;
			public const int Overlay = 2131230734;
			public const int Password = 2131230735;
			public const int PasswordResetButton = 2131230736;
			public const int PhotoButton = 2131230737;
			public const int RootLayout = 2131230738;
			public const int rotationAnimationLocker = 2131230739;
			public const int ScanningFlashButton = 2131230740;
			public const int ScanningInstructions = 2131230741;
			public const int SubtitleText = 2131230742;
			public const int TitleText = 2131230743;
			public const int Username = 2131230744;
			public const int VersionText = 2131230745;
			public const int viewFinder = 2131230746;
		}

		public partial class Layout
		{
			public const int activity_login = 2131427328;
			public const int ConfirmationPage = 2131427329;
			public const int dialog_scanning_file = 2131427330;
			public const int fragment_scanning = 2131427331;
			public const int main = 2131427332;
			public const int PasswordResetPage = 2131427333;
		}
	}
}
