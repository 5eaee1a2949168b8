/*
 * Pairs a connection method number with its display text for a combo box, which shows Protcol
 * through ToString.
 */
namespace PluginForSMTP.Job
{
    class ProtcolCombBoxItem
    {
        public int ID { get; set; }
        public string Protcol { get; set; } = "";

        public ProtcolCombBoxItem(int Id, string Item)
        {
            ID = Id;
            Protcol = Item;
        }

        public override string ToString()
        {
            return this.Protcol;
        }
    }
}
