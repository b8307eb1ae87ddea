/*
 * A plain data holder for a UI notification; nothing here validates or constrains its properties.
 */
namespace Pelremex.Entities.Basic.UI
{
    public class Notification
    {
        public string Message { get; set; }
        public string Icon { get; set; }
        public bool ShowLoad { get; set; }
        public int Time { get; set; }
        public string Style { get; set; }
    }
}
