/*
 * Builds each of the four forms in process and checks that its icon and other resources loaded.
 * The current HOME is seeded first, controls are reached by their index in Controls, and each form
 * is disposed by its using block.
 */
using System;
using System.Windows.Forms;
using Ixnelix;
using Xunit;

namespace Ixnelix.Tests
{
	public class StartTests
	{
		[Fact]
		public void EachFormLoadsItsResources()
		{
			new Machine(Environment.GetEnvironmentVariable("HOME"));
			using (MainForm main = new MainForm())
			{
				Assert.Equal("Ixnelix.com", main.Text);
				Assert.NotNull(main.Icon);
				Assert.Equal(6, main.mainStatusBar.Panels.Count);
			}
			using (SettingsForm settings = new SettingsForm())
			{
				Assert.NotNull(settings.Icon);
			}
			using (AboutForm about = new AboutForm())
			{
				Assert.NotNull(about.Icon);
				Assert.Contains("Ixnelix Version 1.0", ((Label)about.Controls[3]).Text);
			}
			using (PrivatesForm privates = new PrivatesForm())
			{
				Assert.NotNull(privates.Icon);
				Assert.Equal(3, ((TreeView)privates.Controls[2]).ImageList.Images.Count);
			}
		}
	}
}
