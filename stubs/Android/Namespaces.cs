// A stand-in for Android: the namespaces that the app names only in using directives, declared
// empty. Compiled into the app (src/MELBETOR.csproj), since an empty namespace exists only in the
// compilation that declares it.
namespace Android.Support.V4.View { }
namespace Android.Support.V4.Content { }
namespace Android.Support.V7.Widget { }
namespace Android.Telecom { }
namespace Android.Util { }
namespace Android.Content.Res { }
namespace Android.Graphics.Drawables { }
namespace Android.Text { }
namespace Android.Hardware.Camera2 { }
namespace Java.Lang { }
namespace Java.Nio { }
namespace Java.Net { }
