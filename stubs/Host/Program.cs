// The device: starts the app on the Android stand-in and does what each input line says.
using System;
using System.IO;
using Android.App;
using Android.Hardware;
using RoutiGo.Mobile.Scan.Interfaces;

namespace WebScan.Stubs.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Device.Start(typeof(WebScan.Android.WebScanApplication).Assembly);
            if (args.Length > 0 && args[0] == "scanning-file-dialog")
                ScanningFileExample.Open();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    Console.Write(Run(line));
                }
                catch (Exception e)
                {
                    Console.WriteLine($"error: {e.Message}");
                }
            }
        }

        /// <summary>
        /// Does what one input line says and returns what it prints.
        /// </summary>
        public static string Run(string line)
        {
            var words = line.Trim().Split(' ', 3);
            var argument = words.Length > 1 ? words[1] : null;
            switch (words[0])
            {
                case "type":
                    Device.Type(argument, words.Length > 2 ? words[2] : "");
                    break;
                case "tap":
                    Device.Tap(argument);
                    break;
                case "ime":
                    Device.Ime(argument);
                    break;
                case "back":
                    Device.Back();
                    break;
                case "answer":
                    Device.Answer(argument == "yes");
                    break;
                case "frame":
                    var frame = BarcodeScanningService.ReadPgm(File.ReadAllBytes(argument));
                    Device.Run(() => DeviceCamera.Frames.OnNext(frame));
                    break;
                case "photo":
                    DeviceCamera.Photo = File.ReadAllBytes(argument);
                    break;
                case "network":
                    Device.Online = argument == "on";
                    break;
                case "screen":
                    return Device.Screen();
                case "":
                    break;
                default:
                    return $"unknown command: {words[0]}\n";
            }

            return "";
        }
    }
}
