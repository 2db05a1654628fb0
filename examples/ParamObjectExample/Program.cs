/*
 * Builds a Machine, sets its params by name from strings, and saves it to the file named by the
 * first command-line argument. A fresh Machine is then loaded from that file, and the program
 * prints the file text and whether the loaded object compares equal to the saved one.
 */
using System;
using System.IO;
using NorleriaDefines;
using ParamObj;

namespace ParamObjectExample
{
    public class Motor : ParamObject
    {
        [Param]
        public string Label = "motor";
    }

    public class Machine : ParamObject
    {
        /// <summary>
        /// Speed holds no int of its own; the Speed property reads and writes through this Step.
        /// </summary>
        private Step m_Speed = new Step(typeof(int), 0, 100, 5, 10);

        [Param]
        public string Name = "machine";

        [Param]
        public Motor Motor = new Motor();

        [Param]
        public int Speed { get { return (int)m_Speed.Get(); } set { m_Speed.Set(value); } }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string fileName = args[0];

            Machine saved = new Machine();
            saved.SetStringByName("Name", "press");
            saved.SetStringByName("Speed", "35");
            saved.SetStringByName("Motor.Label", "main drive");
            saved.SaveObject(fileName);

            Machine loaded = new Machine();
            loaded.LoadObject(fileName);

            Console.WriteLine(File.ReadAllText(fileName));
            Console.WriteLine("Loaded object equals saved object: {0}", loaded.CompareTo(saved) == 0);
        }
    }
}
