/*
 * Declares an internal command whose single Execute call returns a boolean.
 */
namespace LorleTec.Sync.Common
{
    interface ISyncCommand
    {
        bool Execute();
    }
}
