using System.Data.Linq;

namespace Meme2
{
    /// <summary>
    /// The phone's local database; MainPage keeps the login in it as ToDoItems rows.
    /// </summary>
    public class ToDoDataContext : DataContext
    {
        public static string DBConnectionString = "Data Source=isostore:/ToDo.sdf";

        public ToDoDataContext(string connectionString)
            : base(connectionString)
        {
        }

        public Table<ToDoItem> ToDoItems;
    }
}
