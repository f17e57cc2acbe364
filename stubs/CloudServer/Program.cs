// Stands in for the cloud service the client signs in to: the REST API under /api/rest/..., the
// log server, and (in PushChannel.cs and DrawingSockets.cs) the websockets. Everything is kept in memory
// (class Cloud). Start: dotnet run --project stubs/CloudServer -- --urls http://127.0.0.1:PORT
// and point the client at it with setServerAddress("http://127.0.0.1:PORT").
using CloudServer;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
var cloud = new Cloud();

app.UseWebSockets();
RestEndpoints.Map(app, cloud);
LogEndpoints.Map(app, cloud);
app.MapPushChannel(key => { lock (cloud.Lock) return cloud.ByKey(key)?.Id.ToString(); });
app.MapDrawingSockets();

app.Run();
