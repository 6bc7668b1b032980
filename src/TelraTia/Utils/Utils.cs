// The namespace of the shared helpers; files import it before any of its types is brought in.
namespace TelraTia.Utils
{
}
