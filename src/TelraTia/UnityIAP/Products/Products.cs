// The namespace the store products live in; files import it before any of its types is brought in.
namespace TelraTia.UnityIAP.Products
{
}
