/// <summary>
/// Static model holding one text in every supported language, one field per language. Adding a
/// language means adding a field here.
/// </summary>
public class SMLocale : IStaticModel
{
    public string _id;          // (from IStaticModel interface)
    public string en_us;        // The English text for this locale
    public string es;           // The Spanish text for this locale
    public string fr;           // The French text for this locale
    public string de;           // The German text for this locale
    public string it;           // The Italian text for this locale
    public string tr;           // The Turkish text for this locale
    public string ru;           // The Russian text for this locale
    public string pt;           // The Portuguese text for this locale
    public string ko;           // The Korean text for this locale
    public string ja;           // The Japanese text for this locale
    public string zh_si;        // The Chinese Simplified text for this locale
    public string zh_tr;        // The Chinese Traditional text for this locale
    
    public SMLocale()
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
