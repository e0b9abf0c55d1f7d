// The device stand-in's console: DEVICE_DATA holds the phone's preferences, DEVICE_LOCATION ("lat,lng") its position.
// One command a line from standard input; the screen is printed after the start and after each command.
using Device;

var phone = new Phone(
    Environment.GetEnvironmentVariable("DEVICE_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".servicedesk-device"),
    Environment.GetEnvironmentVariable("DEVICE_LOCATION"));
Console.Write(phone.Start());
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
    Console.WriteLine($"> {line}");
    Console.Write(phone.Do(line));
}
