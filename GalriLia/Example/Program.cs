/*
 * Entry point: creates the Example game, runs it, and disposes it when Run returns.
 */
namespace GalriLiaExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (Example example = new Example())
            {
                example.Run();
            }
        }
    }
}
