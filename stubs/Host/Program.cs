// A stand-in for the phone: it starts the App and runs its screen in a terminal, one command a
// line on standard input.
using System;

namespace VKApp.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var phone = Phone.Boot();
            Console.WriteLine("Commands: tap N, type N TEXT, slide N VALUE, back, rotate, an empty line to redraw, quit.");
            do
            {
                Console.WriteLine("----");
                Console.WriteLine(phone.Settle());
            }
            while (phone.Run(Console.In.ReadLine()));
        }
    }
}
