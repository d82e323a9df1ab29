// The GartaLio library's UI, localisation, audio and animation namespaces: the scripts name them in
// using directives but take no type from them.
namespace GartaLio.UiManagement { }
namespace GartaLio.Localization { }
namespace GartaLio.AudioManagement { }
namespace GartaLio.AnimationManagement { }
