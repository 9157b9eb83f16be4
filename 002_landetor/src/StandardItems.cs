/*
 * Asset holding references to specific item definitions.
 */
using landetor.Content;

namespace landetor {
    public class StandardItems : SPScriptableObject {
        public Item goldItem;
        public Item hcItem;
        public Item raidTicketItem;
        public Item keyItem;
    }
}
