/*
 * Makes the visible sprite of a held drop item pulse in alpha and turns it red where it cannot be
 * dropped. InitBlinker must run first: it picks the sprite renderer, moves it to the "DropLayer"
 * sorting layer and subscribes to the animation pause and resume notifications. Blinking changes
 * alpha once per frame and skips frames while paused. Drop stops the pulse and restores the saved
 * layer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JKDropBlinker : MonoBehaviour
{
    //спрайт.
    private SpriteRenderer spriteRenderersToChangeColorAndBlink;

    /// <summary>
    /// Alpha step per frame; from 0.2 to 1 in steps of 0.015 takes about 54 frames each way.
    /// </summary>
    private float alphaChanger = 0.015f;
    /// <summary>
    /// +1 while alpha rises, -1 while it falls.
    /// </summary>
    private int signForAlphaChanger = 1;
    private float minAlpha = 0.2f;
    private float maxAlpha = 1f;
    private Color red;
    private Color white;
    private string oldSortingLayer;
    private bool isPaused;

    //найти спрайт
    public void InitBlinker()
    {
        red = Color.red;
        white = Color.white;
        //найти спрайтовый рендер для мигания.
        if (gameObject.GetComponent<JKBigDrop>() != null)
        {
            // JKBigDrop blinks its own renderer; the other three types blink the first enabled
            // renderer among the children of the first child.
            spriteRenderersToChangeColorAndBlink = transform.GetComponent<SpriteRenderer>();
        }
        else if (gameObject.GetComponent<JKOrangeBigDrop>() != null || gameObject.GetComponent<JKBombDrop>() != null || gameObject.GetComponent<JKGlassDrop>() != null)
        {
            var spritesHolder = transform.GetChild(0);
            var childCount = spritesHolder.childCount;
            for (int q = 0; q < childCount; q++)
            {
                var spriteRenderer = spritesHolder.GetChild(q).GetComponent<SpriteRenderer>();
                if (spriteRenderer.enabled)
                {
                    spriteRenderersToChangeColorAndBlink = spriteRenderer;
                    break;
                }
            }
        }
        // Saved so that Drop can put the renderer back on its layer.
        oldSortingLayer = spriteRenderersToChangeColorAndBlink.sortingLayerName;
        spriteRenderersToChangeColorAndBlink.sortingLayerName = "DropLayer";
        NotificationCenter.getI.addCallback(Constants.ANIMATION_PAUSE_NOTIFY, PauseActorHandler);
        NotificationCenter.getI.addCallback(Constants.ANIMATION_RESUME_NOTIFY, ResumeActorHandler);
    }

    //начинает мигание дроп-бомбы, находящейся в руке.
    public void Blink()
    {
        StartCoroutine("Blinking");
    }

    private IEnumerator Blinking()
    {
        while (true)
        {
            if (!isPaused)
            {
                Color col = spriteRenderersToChangeColorAndBlink.color;
                col.a += alphaChanger * signForAlphaChanger;
                col.a = Mathf.Clamp(col.a, minAlpha, maxAlpha);
                // Clamp returns the bound itself, so these exact comparisons reverse direction at
                // the ends: 0.21 falling becomes 0.195, is clamped to 0.2, and the sign turns to
                // +1.
                if (col.a == minAlpha)
                {
                    signForAlphaChanger = 1;
                }
                if (col.a == maxAlpha)
                {
                    signForAlphaChanger = -1;
                }
                spriteRenderersToChangeColorAndBlink.color = col;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    //заканчивает мигание.
    public void StopBlink(bool pHard = true)
    {
        // Stopped by the same name it was started with.
        StopCoroutine("Blinking");
        // A hard stop resets the sprite to opaque white; a soft stop keeps its current colour and
        // alpha.
        if (pHard)
        {
            Color col = Color.white;
            col.a = 1f;
            spriteRenderersToChangeColorAndBlink.color = col;
        }
    }

    //обработчик паузы
    public void PauseActorHandler(object sender)
    {
        isPaused = true;
    }

    //обработчик снятия паузы
    public void ResumeActorHandler(object sender)
    {
        isPaused = false;
    }

    //изменяет цвет в красный, когда дроп-бомба находится в таком месте, где он не может быть сброшена(к примеру стоит кот)
    public void MakeDropLook(bool pCanDrop)
    {
        Color col = spriteRenderersToChangeColorAndBlink.color;
        // The tint copies the current alpha, so the pulse continues in either colour.
        red.a = col.a;
        white.a = col.a;
        if (pCanDrop)
        {
            spriteRenderersToChangeColorAndBlink.color = white;
        }
        else if (!pCanDrop)
        {
            spriteRenderersToChangeColorAndBlink.color = red;
        }
    }

    #region Drop
    //сброс дропа: останавливаем мигание и возвращаем прежний слой сортировки
    public void Drop()
    {
        //ставим картинку дропа, на "постоянное" свечение. (именно так, не отключаем обработчики)
        StopBlink();
        spriteRenderersToChangeColorAndBlink.sortingLayerName = oldSortingLayer;
    }
    #endregion

    private void OnDestroy()
    {
        // Unsubscribes both handlers that InitBlinker registered.
        NotificationCenter.getI.removeCallback(Constants.ANIMATION_PAUSE_NOTIFY, PauseActorHandler);
        NotificationCenter.getI.removeCallback(Constants.ANIMATION_RESUME_NOTIFY, ResumeActorHandler);
    }
}
