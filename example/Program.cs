/*
 * Builds and runs a web host for interactive server-rendered Razor components, giving each scope
 * its own PelremexJSInterop instance.
 */
using Microsoft.Extensions.FileProviders;
using Pelremex.JSInterop.Base;
using Pelremex.JSInterop.Example;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddScoped<PelremexJSInterop>();

var app = builder.Build();
// The relative path resolves from the working directory, so Quill's dist files are served under
// /quill.
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.GetFullPath("../node_modules/quill/dist")), RequestPath = "/quill" });
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();
