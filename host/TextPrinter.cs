// The plain stand-in for the renderer: prints the visible texts that changed during the frame.
namespace Host
{
    public static class TextPrinter
    {
        public static void PrintChanged() { }
    }
}
