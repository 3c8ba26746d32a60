// Stands in for the Android namespace itself: Manifest permission names and the framework's own resource ids (Android.Resource).
namespace Android
{
    public static partial class Manifest
    {
        public static partial class Permission
        {
            /// <summary>
            /// Only nine permission names are defined in this stub, while the real
            /// Manifest.Permission class in .NET for Android holds many more, so any other
            /// permission constant will not compile against it.
            /// </summary>
            public const string Camera = "android.permission.CAMERA";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadContacts = "android.permission.READ_CONTACTS";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string Internet = "android.permission.INTERNET";
        }
    }

    /// <summary>The framework's resources (android.R): the ids the app names from it.</summary>
    public sealed partial class Resource
    {
        public static partial class Layout
        {
            /// <summary>
            /// Each nested class here lists only a few of the framework's resource ids, while the
            /// real Android.Resource classes define far more.
            /// </summary>
            public const int SimpleListItem1 = 0x01090003;
            public const int SimpleListItem2 = 0x01090004;
            public const int SimpleListItemChecked = 0x01090005;
            public const int SimpleListItemSingleChoice = 0x0109000f;
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
            public const int SimpleDropDownItem1Line = 0x0109000a;
            public const int SelectDialogItem = 0x01090011;
        }
        public static partial class Id
        {
            public const int Text1 = 0x01020014;
            public const int Text2 = 0x01020015;
            public const int Content = 0x01020002;
            public const int Home = 0x0102002c;
            public const int Message = 0x0102000b;
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
        }
        public static partial class Attribute
        {
            public const int AlertDialogIcon = 0x01010355;
            public const int SelectableItemBackground = 0x0101030e;
            public const int ActionBarSize = 0x010102eb;
        }
        public static partial class Color
        {
            public const int White = 0x0106000b;
            public const int Black = 0x0106000c;
            public const int Transparent = 0x0106000d;
            public const int DarkerGray = 0x01060000;
        }
        public static partial class Drawable
        {
            public const int IcDialogAlert = 0x01080027;
            public const int IcDialogInfo = 0x0108009b;
            public const int IcMenuCamera = 0x0108003f;
        }
        public static partial class String
        {
            public const int Ok = 0x0104000a;
            public const int Cancel = 0x01040000;
            public const int Yes = 0x01040013;
            public const int No = 0x01040009;
        }
        public static partial class Style
        {
            public const int ThemeMaterialLightDialogAlert = 0x01030226;
            public const int ThemeDeviceDefaultLightDialog = 0x010301ad;
        }
    }
}
