// Stand-in for the POS host program: loads the host API's orders and payment types from the JSON
// file named on the command line, starts the back-office stand-in and the plug-in, and stops both
// when Enter is pressed.
using System;
using System.IO;
using Newtonsoft.Json;
using Plugin.SailPlay.App;
using Resto.Front.Api;

Resto.Front.Api.PluginContext.Operations = JsonConvert.DeserializeObject<OperationService>(File.ReadAllText(args[0]));

using var backOffice = new BackOfficeServer(Path.Combine(AppContext.BaseDirectory, "BackOffice"));
using var plugin = new SailPlayPlugin();

Console.WriteLine($"Plug-in started, log in {Path.Combine(AppContext.BaseDirectory, "Logs")}; press Enter to stop.");
Console.ReadLine();
