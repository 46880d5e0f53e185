/*
 * Alert text with one accepting button; Alert adds the refusing option.
 */
namespace WebScan.Models.Interfaces
{
    public interface IAlert
    {
        string Title { get; }
        string Message { get; }
        string PositiveOption { get; }
    }
}
