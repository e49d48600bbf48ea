/*
 * A short notice row in the chat list. Init sets its text and, when autoDestroy is true, starts a
 * coroutine through CoroutineManager.ExternalStartCoroutine that destroys the row's GameObject
 * after two seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GuildChatNotificationListItem : MonoBehaviour, IChatListItem
{
    [SerializeField]
    private Text textContent;

    private const float AUTO_DESTROY_DELAY = 2.0f;

    public void Init(string contentText, bool autoDestroy)
    {
        textContent.text = contentText;

        if (autoDestroy)
        {
            CoroutineManager.Instance.ExternalStartCoroutine(InternalDestroy());
        }
    }

    private IEnumerator InternalDestroy()
    {
        yield return new WaitForSeconds(AUTO_DESTROY_DELAY);
        Destroy(gameObject);
    }
}
