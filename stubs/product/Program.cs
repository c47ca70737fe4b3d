// Stand-in for the installed protection product that the repair tool starts: it only shows that
// it was started, and with which arguments.
using System;

namespace product
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("protection product stand-in started with: " + string.Join(" ", args));
        }
    }
}
