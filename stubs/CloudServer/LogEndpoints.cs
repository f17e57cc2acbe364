// Stands in for the cloud service's log server (the config's logServer and aiUpload point here):
// log, crash and audio-enhancement uploads are kept in memory and listed on the console; event
// reports are kept likewise.
using System.IO.Compression;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public static class LogEndpoints
    {
        public static void Map(WebApplication app, Cloud cloud)
        {
            foreach (string path in new[] { "/api/rest/v3/en/debugLogUpload", "/api/rest/v3/en/crashLogUpload", "/ai/v2/upload" })
            {
                app.MapPost(path, async (HttpContext ctx) =>
                {
                    if (!ctx.Request.HasFormContentType)
                        return Http.Error(400, 0, "multipart form expected");
                    IFormCollection form = await ctx.Request.ReadFormAsync();
                    IFormFile file = form.Files.GetFile("file");
                    if (file == null)
                        return Http.Error(400, 0, "no file");
                    LogUpload upload = new LogUpload { Path = path, FileName = file.FileName };
                    foreach (var kv in form)
                        upload.Fields[kv.Key] = kv.Value.ToString();
                    using (MemoryStream ms = new MemoryStream())
                    {
                        await file.CopyToAsync(ms);
                        upload.Data = ms.ToArray();
                    }
                    List<string> entries;
                    try
                    {
                        using ZipArchive zip = new ZipArchive(new MemoryStream(upload.Data), ZipArchiveMode.Read);
                        entries = zip.Entries.Select(e => e.FullName).ToList();
                    }
                    catch (InvalidDataException)
                    {
                        return Http.Error(400, 0, "file is not a zip archive");
                    }
                    return RestEndpoints.WithKey(cloud, ctx, a =>
                    {
                        upload.AccountId = a.Id;
                        cloud.LogUploads.Add(upload);
                        cloud.Print("log upload " + path + " from " + a.Id + ": " + upload.FileName + ", " + upload.Data.Length + " bytes, "
                            + (upload.Fields.TryGetValue("logType", out string type) ? type : "") + ", entries: " + string.Join(",", entries)
                            + ", comments: " + (upload.Fields.TryGetValue("comments", out string c) ? c : ""));
                        return Results.Ok();
                    });
                });
            }

            app.MapPost("/api/rest/v3/en/eventReport", async (HttpContext ctx) =>
            {
                JsonNode body = await Http.Body(ctx);
                lock (cloud.Lock)
                    cloud.Reports.Add(body.ToJsonString());
                return Results.Ok();
            });
        }
    }
}
