// Small working replacement of the app's server: the barcode confirmation page and the photo upload.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace WebScan.Stubs.Server
{
    public static class Server
    {
        public static void Main()
        {
            var url = Environment.GetEnvironmentVariable("WEBSCAN_SERVER") ?? "http://127.0.0.1:5080";
            var accounts = Environment.GetEnvironmentVariable("WEBSCAN_ACCOUNTS")
                ?? throw new InvalidOperationException("WEBSCAN_ACCOUNTS is not set");
            var uploads = Environment.GetEnvironmentVariable("WEBSCAN_UPLOADS") ?? "uploads";
            var app = Start(url, accounts, uploads);
            Console.WriteLine($"server on {url}, uploads in {Path.GetFullPath(uploads)}");
            app.WaitForShutdown();
        }

        public static WebApplication Start(string url, string accountsFile, string uploadsFolder)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            var app = builder.Build();

            app.MapGet("/phone/confirm/{barcode}", (string barcode, HttpRequest request) =>
            {
                var name = UserName(request, accountsFile);
                if (name == null) return Results.Unauthorized();
                return Results.Content($"<!DOCTYPE html><html><body><h1>Barcode {WebUtility.HtmlEncode(barcode)}</h1>"
                    + $"<p>Signed in as {WebUtility.HtmlEncode(name)}</p></body></html>", "text/html; charset=utf-8");
            });

            app.MapPost("/phone/foto/{barcode}", async (string barcode, HttpRequest request) =>
            {
                if (UserName(request, accountsFile) == null) return Results.Unauthorized();
                var file = request.HasFormContentType ? (await request.ReadFormAsync()).Files.GetFile("file") : null;
                if (file == null) return Results.BadRequest();
                var folder = Path.Combine(uploadsFolder, Path.GetFileName(barcode));
                Directory.CreateDirectory(folder);
                var name = $"{Directory.GetFiles(folder).Length + 1}-{Path.GetFileName(file.FileName)}";
                using (var stream = File.Create(Path.Combine(folder, name)))
                    await file.CopyToAsync(stream);
                return Results.Text($"saved {Path.GetFileName(barcode)}/{name} ({file.Length} bytes)");
            });

            app.StartAsync().Wait();
            return app;
        }

        // The name in a valid "Bearer P.S" token, or null (see the token rule: S = hex HMACSHA256(password, P)).
        static string UserName(HttpRequest request, string accountsFile)
        {
            var header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ")) return null;
            var parts = header.Substring(7).Trim().Split('.');
            if (parts.Length != 2) return null;
            try
            {
                var claims = JsonDocument.Parse(WebEncoders.Base64UrlDecode(parts[0])).RootElement;
                var email = claims.GetProperty("email").GetString();
                foreach (var line in File.ReadAllLines(accountsFile))
                {
                    var account = line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
                    if (line.StartsWith('#') || account.Length < 2 || account[0] != email) continue;
                    var sign = HMACSHA256.HashData(Encoding.UTF8.GetBytes(account[1]), Encoding.UTF8.GetBytes(parts[0]));
                    if (Convert.ToHexStringLower(sign) == parts[1]) return claims.GetProperty("name").GetString();
                }
            }
            catch (Exception e) when (e is FormatException || e is JsonException || e is InvalidOperationException
                                      || e is System.Collections.Generic.KeyNotFoundException) { }
            return null;
        }
    }
}
