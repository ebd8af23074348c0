/*
 * Invisible trigger zone that sends KillFromKakaKillerMessage to every entering collider tagged
 * "kaka".
 */
using UnityEngine;
public class JKKakaKiller : MonoBehaviour {
    void Start() {
        transform.GetComponent<SpriteRenderer>().enabled = false;
        GetComponent<Collider2D>().isTrigger = true;
    }

    public void OnTriggerEnter2D(Collider2D collision) {
        if (collision.tag == "kaka") {
            collision.SendMessage("KillFromKakaKillerMessage",SendMessageOptions.DontRequireReceiver);
        }
    }
}
