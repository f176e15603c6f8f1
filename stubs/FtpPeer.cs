// An FTP server on 127.0.0.1 for the FTP page alerts: FubarDev.FtpServer (a served package) over a
// local folder, with one user and password.
using System;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;

namespace stubs
{
	class FtpPeer : IMembershipProvider, IDisposable
	{
		readonly string user, password;
		readonly ServiceProvider services;
		readonly IFtpServerHost host;

		internal FtpPeer(int port, string root, string user, string password)
		{
			this.user = user;
			this.password = password;
			ServiceCollection collection = new ServiceCollection();
			collection.Configure<DotNetFileSystemOptions>(o => o.RootPath = root);
			collection.Configure<FtpServerOptions>(o => { o.ServerAddress = "127.0.0.1"; o.Port = port; });
			collection.AddFtpServer(builder => builder.UseDotNetFileSystem());
			collection.AddSingleton<IMembershipProvider>(this);
			services = collection.BuildServiceProvider();
			host = services.GetRequiredService<IFtpServerHost>();
			host.StartAsync(CancellationToken.None).Wait();
		}

		public Task<MemberValidationResult> ValidateUserAsync(string userName, string userPassword)
		{
			// Only the one user and password given to the constructor log in; every other pair
			// gets InvalidLogin.
			if (userName != user || userPassword != password)
				return Task.FromResult(new MemberValidationResult(MemberValidationStatus.InvalidLogin));
			ClaimsIdentity identity = new ClaimsIdentity(new[] { new Claim(ClaimsIdentity.DefaultNameClaimType, userName) }, "password");
			return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, new ClaimsPrincipal(identity)));
		}

		public void Dispose()
		{
			host.StopAsync(CancellationToken.None).Wait();
			services.Dispose();
		}
	}
}
