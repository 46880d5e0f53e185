using WebScan.Models.Interfaces;

namespace WebScan.Models
{
    /// <summary>
    /// An alert that the user can also refuse.
    /// </summary>
    public class Alert : IAlert
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string PositiveOption { get; set; }
        public string NegativeOption { get; set; }
    }
}
