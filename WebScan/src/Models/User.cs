/*
 * A user known only by name, as login and user storage return it.
 */
namespace WebScan.Models
{
    public class User
    {
        public string Name { get; set; }
    }
}
