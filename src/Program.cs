/*
 * Prompts for a Steam ID and API key and stores them in static fields through the properties, then
 * asks the Steam Web API for that ID's owned games with app info included. A failed request prints
 * a message and restarts the prompt by calling Start again. A successful response is parsed, each
 * game's minutes become whole hours, and the games are printed from most to least played.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;

namespace SteamApiApp
{
    class Program
    {
        private static string _steamId = "";
        private static string _apiKey = "";
        /// <summary>
        /// Read once when the class initializes; the request path appended later begins with a
        /// slash, so a base ending in one gives a double slash.
        /// </summary>
        private static string _apiUrl = Environment.GetEnvironmentVariable("STEAM_API_URL") ?? "https://api.steampowered.com";

        public static string apiKey
        {
            get
            {
                return _apiKey;
            }
            set
            {
                _apiKey = value;
            }
        }

        public static string steamId
        {
            get
            {
                return _steamId;
            }
            set
            {
                _steamId = value;
            }
        }

        private static void Start()
        {
            Console.Write("Enter your SteamID:");

            steamId = Console.ReadLine();

            Console.Write("Enter your Steam API Key:");

            apiKey = Console.ReadLine();

            Console.WriteLine();
            Console.WriteLine("SteamId: " + steamId);
            Console.WriteLine("API Key: " + apiKey);
            Console.WriteLine();
            Console.WriteLine();

            Console.WriteLine("////////////////////////////////////");

            // Make HTTP request and pipe in to string data
            var request = (HttpWebRequest)WebRequest.Create(_apiUrl + "/IPlayerService/GetOwnedGames/v1/?key=" + _apiKey + "&steamid=" + steamId + "&include_appinfo=true");

            request.Method = "GET";
            // Stays null unless GetResponse succeeds; the catch returns before any later line
            // reads it.
            HttpWebResponse response = null;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (System.Net.WebException)
            {
                Console.WriteLine("Incorrect Details");

                // The retry runs as a nested call, so each wrong entry adds a stack frame; the
                // return stops this call from continuing once the nested one finishes.
                Start();

                return;
            }

            string apiResponse = null;

            using (Stream stream = response.GetResponseStream())
            {
                StreamReader sr = new StreamReader(stream);
                apiResponse = sr.ReadToEnd();
                sr.Close();
            }

            // Parse JSON

            var jo = JObject.Parse(apiResponse);

            // A list of pairs rather than a dictionary, so duplicate names don't throw.
            List<KeyValuePair<string, int>> games = new List<KeyValuePair<string, int>>();

            // A response with no "games" entry lists no games.
            foreach (var c in jo["response"]["games"] ?? new JArray())
            {
                // playtime_forever is in minutes, and integer division truncates to whole hours,
                // so 119 shows as 1 and 59 as 0. Games that share a name are each listed.
                games.Add(new KeyValuePair<string, int>((string)c["name"], (int)c["playtime_forever"] / 60));
            }

            // Orderby is stable, so games with equal hours keep the response's
            // order.
            var results = from entry in games orderby entry.Value descending select entry;

            foreach (var i in results)
            {
                Console.WriteLine("{0}: Hours: {1}", i.Key, i.Value);
            }

            Console.WriteLine("////////////////////////////////////");

            // Blocks until a character is read, so the list stays on screen before Start returns
            // to Main.
            Console.Read();
        }

        static void Main(string[] args)
        {
            Start();
        }
    }
}
