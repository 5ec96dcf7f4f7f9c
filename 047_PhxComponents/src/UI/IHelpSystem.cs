using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;

namespace Phx.Components.UI
{
	/// <summary>
	/// Interface for help handling.
	/// </summary>
	[Singleton]
	[Guid("4b8efa6e-73f7-44e0-991d-226dfce5724e")]
	public interface IHelpSystem
	{
		/// <summary>
		/// Shows the help.
		/// </summary>
		void ShowHelp();

		/// <summary>
		/// Shows the topic.
		/// </summary>
		/// <param name="topicId">The topic identifier.</param>
		void ShowTopic(HelpTopicId topicId);

		/// <summary>
		/// Shows the message help.
		/// </summary>
		/// <param name="evidenceMessage">The evidence message.</param>
		void ShowMessageHelp(IEvidenceMessageData evidenceMessage);

		/// <summary>
		/// Gets a value indicating whether the local help is installed.
		/// </summary>
		/// <value><c>true</c> if the local help is installed; otherwise, <c>false</c>.</value>
		bool IsLocalHelpInstalled { get; }

		/// <summary>
		/// Prepares the local help (Unzip HTML help files when help file *.chm can be opened
		/// while help items are not yet extracted.
		/// </summary>
		void PrepareLocalHelp();

		/// <summary>
		/// Prepares the local help in background.
		/// </summary>
		void PrepareLocalHelpBackground();
	}
}
