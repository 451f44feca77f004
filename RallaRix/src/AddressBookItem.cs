/*
 * Pairs a web database description with a list position, and shows the database name wherever the
 * item is turned into text.
 */
using Act.Outlook.Service.Web;


namespace RallaRix
{
    class AddressBookItem
    {
        public int index;
        public WebDatabaseInfo database;

        public AddressBookItem(WebDatabaseInfo database, int loc)
        {
            this.database = database;
            index = loc;
        }

        public override string ToString()
        {
            return this.database.Database;
        }
    }
}
