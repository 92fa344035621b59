using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Tactics
{
    /// <summary>
    /// The start. SDL2-CS asks for a native library named "SDL2"; it is mapped to the SDL that
    /// MonoGame loads, so both drive one SDL and one window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            mapSDL();
            using (var game = new Game1())
                game.Run();
        }

        /// <summary>
        /// Called once, before the first Game1 is made (the tests do the same).
        /// </summary>
        public static void mapSDL()
        {
            NativeLibrary.SetDllImportResolver(typeof(SDL2.SDL).Assembly, resolveSDL);
        }

        static IntPtr resolveSDL(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
        {
            if (libraryName == "SDL2" && NativeLibrary.TryLoad("libSDL2-2.0.so.0", assembly, searchPath, out IntPtr handle))
                return handle;
            return IntPtr.Zero;
        }
    }
}
