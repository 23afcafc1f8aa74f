/*
 * Opens the platform share sheet for a link with the given title and a fixed subject.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DraneRex.Shared.ViewModels
{
	public static class ShareViewModel
	{
		public async static Task ShareUri(string title, string uri)
		{
			await Share.RequestAsync(new ShareTextRequest
			{
				Uri = uri,
				Title = title,
				Subject = "Subject"
			});
		}
	}
}
