// Replacement of the Galnetix servers: the open API of api.3g.galnetix.com and
// api.mobile-video.example, the play URLs and the media files, and the upload server
// (gupload.galnetix.com and its socket). The client's URLs stay as written: it reaches this server
// as its HTTP proxy, so each request names its host, and requests are routed by host and path.
// Start: dotnet run --project stubs/GalnetixServer -- --urls http://127.0.0.1:PORT [--upload-host 127.0.0.N]
namespace GalnetixServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;

    public static class Program
    {
        /// <summary>The host of almost every API call.</summary>
        public const string ApiHost = "api.3g.galnetix.com";

        /// <summary>The host of the upload deletion and the feedback.</summary>
        public const string OtherApiHost = "api.mobile-video.example";

        /// <summary>The host of the upload calls.</summary>
        public const string UploadHost = "gupload.galnetix.com";

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>Builds the server with its catalogue loaded (one of its services) and its upload socket listening; args as on the command line (--urls, --upload-host: the loopback address whose port 80 takes the upload socket, by default the first free one).</summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var catalogue = new Catalogue(Path.Combine(AppContext.BaseDirectory, "catalogue.xml"));
            builder.Services.AddSingleton(catalogue);
            WebApplication app = builder.Build();
            var upload = new UploadSocket(catalogue, app.Configuration["upload-host"]);
            app.Lifetime.ApplicationStopping.Register(upload.Dispose);
            var api = new Api(catalogue, upload.Host);
            const string W = "/openapi-wireless";

            Map(app, catalogue, "POST", ApiHost, W + "/initial.xml", null, api.Initial);
            Map(app, catalogue, "POST", ApiHost, W + "/user/login.xml", null, api.Login);
            Map(app, catalogue, "POST", ApiHost, W + "/user/register.xml", null, api.Register);
            Map(app, catalogue, "GET", ApiHost, W + "/user/favorites.xml", null, api.Favourites);
            Map(app, catalogue, "POST", ApiHost, W + "/user/favorites/add.xml", null, api.AddFavourite);
            Map(app, catalogue, "POST", ApiHost, W + "/user/favorites/del.xml", null, api.RemoveFavourites);
            Map(app, catalogue, "GET", ApiHost, W + "/user/history.xml", null, api.History);
            Map(app, catalogue, "POST", ApiHost, W + "/user/history/add", null, api.AddHistory);
            Map(app, catalogue, "GET", ApiHost, W + "/user/uploads.xml", null, api.Uploads);
            Map(app, catalogue, "POST", OtherApiHost, W + "/user/uploads/del.xml", null, api.DeleteUploads);
            Map(app, catalogue, "POST", OtherApiHost, W + "/feedback.xml", Replies.Bare, api.Feedback);
            Map(app, catalogue, "GET", ApiHost, W + "/videos/hot.xml", Replies.List, api.Hot);
            Map(app, catalogue, "GET", ApiHost, W + "/videos/top.xml", Replies.List, api.Top);
            Map(app, catalogue, "GET", ApiHost, "/layout/phone2/main.xml", Replies.Banner, api.Banner);
            Map(app, catalogue, "GET", ApiHost, "/layout/wp1_3/main.xml", Replies.Grid, api.Grid);
            Map(app, catalogue, "GET", ApiHost, W + "/channels.xml", Replies.List, api.Channels);
            Map(app, catalogue, "GET", ApiHost, W + "/shows.xml", Replies.List, api.Shows);
            Map(app, catalogue, "GET", ApiHost, W + "/filters.xml", Replies.List, api.Filters);
            Map(app, catalogue, "GET", ApiHost, W + "/shows/{showid}.xml", Replies.Bare, api.ShowDetail);
            Map(app, catalogue, "GET", ApiHost, W + "/shows/{showid}/videos.xml", Replies.List, api.ShowVideos);
            Map(app, catalogue, "GET", ApiHost, W + "/videos/{vid}.xml", Replies.Bare, api.VideoDetail);
            Map(app, catalogue, "GET", ApiHost, W + "/videos/{vid}/related.xml", Replies.List, api.Related);
            Map(app, catalogue, "GET", ApiHost, W + "/videos/{vid}/comments.xml", Replies.List, api.Comments);
            Map(app, catalogue, "POST", ApiHost, W + "/videos/{vid}/comments/add.xml", null, api.AddComment);
            Map(app, catalogue, "POST", ApiHost, W + "/videos/{vid}/evaluation/{option}.xml", Replies.Bare, api.Evaluate);
            Map(app, catalogue, "GET", ApiHost, W + "/videos/{vid}/playurl.xml", Replies.NoPlayUrls, api.PlayUrls);
            Map(app, catalogue, "POST", ApiHost, W + "/statis/vv", null, api.Play);
            Map(app, catalogue, "GET", ApiHost, W + "/videos/search/{**keyword}", Replies.List, api.Search);
            Map(app, catalogue, "GET", ApiHost, W + "/keywords/suggest.xml", Replies.List, api.Suggest);
            Map(app, catalogue, "GET", ApiHost, W + "/keywords/recommend.xml", Replies.List, api.Recommend);

            // The upload calls answer in plain text; all but finish are GETs.
            foreach (var call in new Dictionary<string, Func<HttpContext, object>> { { "init", api.UploadInit }, { "addInfo", api.UploadInfo }, { "genFileID", api.UploadFileId }, { "finish", api.UploadFinish } })
            {
                app.MapMethods("/QUpload/~ajax/" + call.Key, new[] { call.Key == "finish" ? "POST" : "GET" }, (HttpContext c) => Replies.Text(c, catalogue, call.Value)).RequireHost(UploadHost);
            }

            // The play URL answers with a redirect to the media file, which is served with ranges.
            app.MapGet("/play/{vid}.mp4", (HttpContext c) => api.Redirect(c)).RequireHost(ApiHost);
            app.MapGet("/media/{vid}.mp4", (HttpContext c) => api.Media(c)).RequireHost(new Uri(catalogue.Media).Host);
            return app;
        }

        private static void Map(WebApplication app, Catalogue catalogue, string method, string host, string pattern, string failTail, Func<HttpContext, object> handler)
        {
            app.MapMethods(pattern, new[] { method }, (HttpContext c) => Replies.Run(c, catalogue, failTail, handler)).RequireHost(host);
        }
    }
}
