namespace Phx.Components.Infrastructure {

  /// <summary>
  /// Is published when a message box with the given text and icon should be displayed
  /// </summary>
  public sealed class MessageBoxMessage : IEventAggregatorMessage {

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>The title.</value>
    public string Title {
      // All three properties are mutable and start as null or the enum default. A publisher must
      // set them before publishing, because handlers may run later when delivery is asynchronous.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    /// <value>The text.</value>
    public string Text {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the image.
    /// </summary>
    /// <value>The image.</value>
    public MessageBoxMessageImage Image {
      get;
      set;
    }

  }

}
