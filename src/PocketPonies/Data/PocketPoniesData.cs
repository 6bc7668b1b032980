// SaveManager and CallForBackupView import PocketPonies.Data but call none of its types; this
// declares the namespace so the import resolves.
namespace PocketPonies.Data
{
}
