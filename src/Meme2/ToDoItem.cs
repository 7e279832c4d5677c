/*
 * LINQ to SQL row type for the local database: an integer key that the database generates and that
 * is filled in again after insert, plus one text column.
 */
using System.Data.Linq.Mapping;

namespace Meme2
{
    [Table]
    public class ToDoItem
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int ToDoItemId { get; set; }

        [Column]
        public string ItemName { get; set; }
    }
}
