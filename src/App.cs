/*
 * Plain declarations with no logic, for other code to raise, implement or fill in.
 */
using System;

namespace App
{
	internal enum Priority
	{
		/// <summary>
		/// Default values 0, 1 and 2 make Low compare below High.
		/// </summary>
		Low,
		Medium,
		High
	}

	public delegate void PageLoadedHandler(object sender, EventArgs e);

	internal interface IVideoSink : IDisposable
	{
		string VideoPath { get; }

		void WriteBuffer(byte[] buffer, uint length);
	}

	public struct VersionInfo
	{
		public bool IsValid;
		public Version AppVersion;
		public string Title;
		public string Summary;
	}
}
