/*
 * Pairs a priority number with its display name for a combo box, which shows Name through
 * ToString.
 */
namespace PluginForSMTP.Job
{
    class MailPriorityCombBoxItem
    {
        public int ID { get; set; }

        public string Name { get; set; } = "";

        public MailPriorityCombBoxItem(int Id, string Item)
        {
            ID = Id;
            Name = Item;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
