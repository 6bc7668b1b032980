// The namespace of the matching board; files import it before any of its types is brought in.
namespace PocketPonies.Matching
{
}
