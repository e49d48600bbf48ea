/// <summary>
/// Static model for an in-game news message. Each text and each image can come from a static model
/// reference (the _staticModel fields) or from a plain field (an _en_us string or a local resource
/// path with folder and extension).
/// </summary>
public class SMMessage : IStaticModel
{
    public string _id;                      // (from IStaticModel interface)
    public int order;                       // Defines the ordering to show the messages (highest order first)
    public string startDate;                // Start date (inclusive) when this message takes effect (YYYY-mm-dd)
    public string startTime;                // Start time (inclusive) when this message takes effect (hh:mm:ss)
    public string endDate;                  // End date (inclusive) when this message takes effect (YYYY-mm-dd)
    public string endTime;                  // End time (inclusive) when this message takes effect (hh:mm:ss)
    /// <summary>
    /// Null means the message is not tied to a group.
    /// </summary>
    public SMGroup _group;                  // (Optional) reference static model ID. If this property is present, the client must have the static model referenced for the message to show.
    /// <summary>
    /// targetScene, targetSceneParam, dispatchedEvent and dispatchedEventParam together describe
    /// where the action button leads: first the scene, then the event sent to that scene's
    /// controller.
    /// </summary>
    public int targetScene;                 // Scene number to navigate to when clicking action button
    public string targetSceneParam;         // Scene-specific navigation parameter (i.e. use if changing scenes needs to show a specific popup or tab)
    public string dispatchedEvent;          // Use in tandem with targetScene if a tab on target scene needs to be navigated to. In that case, this is the event to dispatch to the target scene's controller to navigate to the appropriate tab.
    public string dispatchedEventParam;     // Specify a string value for the dispatched event parameter if needed
    public string dLSCall;                  // Specify DLS name here to trigger DLS call
    public SMAsset _staticModelImage;       // (Optional) reference static model ID. Message main image
    public string image;                    // (Optional) Path to resource if using local file, include folder and file extension (Ex: "Game/Art/Png/Command/news/tournament_doubledrop.png")
    public SMAsset _staticModelThumbnail;   // (Optional) reference static model ID. Thumbnail image used in Messages list
    public string thumbnail;                // (Optional) Path to resource if using local file, include folder and file extension (Ex: "Game/Art/Png/Command/news/tournament_doubledrop.png")
    public bool useTitleInThumbnail;        // (Optional) Names the thumbnail as titleText_en_us in the content of the prepacked asset bundle
    /// <summary>
    /// Title, content and action text each pair an SMLocale reference with an English string.
    /// </summary>
    public SMLocale _staticModelTitleText;  // (Conditional) reference static model ID. This tag is conditional (required only if this object is not specified in the Messages array).
    public string titleText_en_us;          // (Conditional) English version of title
    public SMLocale _staticModelContentText;// (Conditional - see other,same as titleText)
    public string contentText_en_us;
    public SMLocale _staticModelActionText; // (Conditional - see other,same as titleText)
    public string actionText_en_us;
    
    public SMMessage()
    {
    }
    
    /// <summary>
    /// Get the id from the static model
    /// </summary>
    /// <value>The identifier.</value>
    public string Id
    {
        get
        {
            return _id;
        }
    }
}
