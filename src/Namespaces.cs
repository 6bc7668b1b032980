// Namespaces the game's files import that hold none of the types built here.
namespace TelraTia.StoryEditor { }
namespace TelraTia.StorageServices { }
namespace TelraTia.BelnoTra.Views { }
namespace TelraTia.BelnoTra.Animations { }
namespace TelraTia.BelnoTra.Views.Dialogs.Legacy_BelnoTra_Integration { }
namespace TelraTia.BelnoTra.Views.Transitions.Loading { }
namespace PocketPonies.Data { }
namespace UnityEngine.Analytics { }
namespace UI.Animations { }
namespace PocketPonies.UI { }
namespace TelraTia.UnityIAP.Products { }
namespace PocketPonies.Matching { }
