/*
 * Pairs a change type with a text description.
 */
namespace SqlMyTunesiTunes
{
    public class VersionChange
    {
        public ChangeTypeEnum ChangeType;
        public string Description;
    }
}
