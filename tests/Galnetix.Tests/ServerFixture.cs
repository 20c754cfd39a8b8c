namespace Galnetix.Tests
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using GalnetixServer;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Phone.Net.NetworkInformation;
    using Xunit;

    /// <summary>The servers' replacement on a free loopback port, with the phone's requests sent to it.</summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly WebApplication server;

        public ServerFixture()
        {
            server = GalnetixServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            PhoneNetwork.UseServer(Url);
        }

        /// <summary>Where the server listens.</summary>
        public string Url
        {
            get { return server.Urls.First(); }
        }

        /// <summary>What the server holds (read it under its lock).</summary>
        public Catalogue Catalogue
        {
            get { return server.Services.GetRequiredService<Catalogue>(); }
        }

        /// <summary>Starts a call and waits for the completion event that the client raises on the UI dispatcher.</summary>
        public static T Call<T>(Action<EventHandler<T>> subscribe, Action start)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            subscribe((sender, e) => done.TrySetResult(e));
            start();
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(30)), "no answer from the service");
            return done.Task.Result;
        }

        public void Dispose()
        {
            server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
