using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TalteTor.Pages.Models;
using System.IO;

namespace TalteTor
{
    public class Startup
    {
        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddRazorPages();
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app,
            IWebHostEnvironment env,
            ILoggerFactory loggerFactory)
        {
            //Define LOG file
            string currentDirectory = Directory.GetCurrentDirectory();
            // The log file goes under ZalvilorLogs in the current directory, which Main sets to
            // the app base directory. VerificaFisiereWinService prunes that folder.
            loggerFactory.AddFile(Path.Combine(currentDirectory, "ZalvilorLogs", "ZalvilorLog.txt"));

            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                // Outside Development, unhandled errors re-execute the /Error page, which shows
                // the request id.
                app.UseExceptionHandler("/Error");
            }

            // Static files are served before routing, so they skip Razor Pages endpoint matching.
            app.UseStaticFiles();
            app.UseRouting();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapRazorPages();
            });
        }
    }
}
