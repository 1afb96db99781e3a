/*
 * Exits unless Direct3D reports feature level 11.0. Otherwise it shows the startup dialog to pick
 * settings and, only on OK, hands them to the engine, opens a window and runs the demo until it
 * closes.
 */
using System;
using System.Windows.Forms;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.Windows;

namespace Jolt.Demo.DistortedMemories
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			if (Device.GetSupportedFeatureLevel() != FeatureLevel.Level_11_0)
			{
				MessageBox.Show("Your graphics hardware does not support DX11 Hardware mode.\n\nDemo can't run. Exiting.", "Jolt", MessageBoxButtons.OK);
				return;
			}

			var d = new StartupView();
			var settings = new StartupSettings();
			var p = new StartupPresenter(d, settings);

			settings.SelectAdapter(0);
			
			var r = d.ShowDialog();
			if (r != DialogResult.OK)
				return;
			
			Engine.Instance.Settings = settings;

			int mX = 1920, mY = 1080;
			Demo demo = null;

			var form = new RenderForm("Jolt - Distorted Memories");
			// A quarter of 1920×1080, so the window opens at 480×270.
			form.ClientSize = new System.Drawing.Size(mX/4, mY/4);

			form.KeyDown += (sender, args) =>
			                	{
									switch (args.KeyCode)
			                		{
										case Keys.Escape:
											form.Close();
											break;
			                		}
			                	};
			
			// The nested usings dispose the demo first when Run returns, and then everything
			// registered with the disposer.
			using (var disposer = new Disposer())
			using (demo = new Demo
			{
				RenderForm = form,
			})
				demo.Run(disposer);
		}
	}
}
