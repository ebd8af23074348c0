using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//класс, описывающий облако (едет по уровню, сбрасывает кошек)
public class JKCloud : JKAnimation
{
    public int cloudObligatoryDelay;//задержка, когда кот "дошёл" до облака, перед его движением
    public int cloudDelay;//задержка самого облака
    public float lyambda = -4f;//лямбда - коэффициент крутонаклоненности) для параболы кошки
    public float speed;//скорость прохождения облаком уровня
    public float limitFlying;//на каком участке облако "пропадает"
    public float width;//ширина облака (по иксу от центра облака или от нулевой координаты)
    public float yCloud;//высота облака
    //"префаб" для кошки, который используется в качестве образца для порождения экземпляров
    public GameObject kakaOrigin;
    private float xWhenCoinMustBeShow;
    private bool coinLimitReached;
    //точки сброса кошек (смещения от центра облака)
    public float x1;
    public float y1;
    public float x2;
    public float y2;
    public float x3;
    public float y3;
    //количество фреймов облака, после которых падает кошка
    public int kakaDelay;
    //указатель на текущую кошку
    private int kakaPointer;
    //счётчик фреймов между сбросами кошек (обнуляется)
    private int framesSinceDrop;

    public bool cloudGoes;//флажок, сигнализирует, что облако поехало, если ложный, то можно нажимать на него.
    public bool cloudDone;//флажок, сигнализирует, что облако улетело (все кошки упали и остались валяться)

    //массив порожденных кошек
    public List<JKKaka> kakaArray = new List<JKKaka>();
    public List<JKKaka> kakaPrerenderArray = new List<JKKaka>();

    void Start()
    {
        InitJKAnimation();
        limitFlying = Screen.width * Constants.SCALE_FOR_OBJECTS + width;
        limitFlying = -LevelControllerCO2.Instance.levelUIController.cloudPosition.position.x;
        transform.position = new Vector3(-limitFlying, yCloud, 0f);
        speed = speed / 100f / Constants.SCALE_FOR_COORDS;
        var min = (-Screen.width + (Screen.width / 2.8f)) * Constants.SCALE_FOR_OBJECTS;
        xWhenCoinMustBeShow = Random.Range(min, -min);

        if (LevelControllerCO2.Instance.levelWithTutorial)
        {
            xWhenCoinMustBeShow = -1.5f;
        }
        InitKakas();
    }

    public void InitKakas()
    {
        kakaOrigin.GetComponent<JKKaka>().InitSpritesOfKaka();
        kakaPrerenderArray = new List<JKKaka>();
        for (int q = 0; q < 290; q++)
        {
            var kaka = Instantiate(kakaOrigin).GetComponent<JKKaka>();
            kaka.transform.position = new Vector2(-300, 700f);
            kaka.gameObject.SetActive(false);
            kaka.InitSpritesOfKaka();
            kakaPrerenderArray.Add(kaka);         
        }
    }

    public void InitKakasSprites()
    {      
        foreach(var kaka in kakaPrerenderArray)
        {
            kaka.InitSpritesOfKaka();
        }
    }

    //стартовое ожидание
    public void CloudIsWaiting()
    {
        StartCoroutine(ObligatoryWaiting());
    }

    IEnumerator ObligatoryWaiting()
    {
        while (cloudObligatoryDelay > 0)
        {
            if (!LevelControllerCO2.Instance.isPaused)
            {
                cloudObligatoryDelay -= 1;
            }
            yield return new WaitForEndOfFrame();
        }
        StartCoroutine(DelayWaiting());
    }

    // Подсчёт задержки перед движением облака; облако трогается раньше, если все объекты на уровне уснули.
    IEnumerator DelayWaiting()
    {
        while (cloudDelay > 0)
        {
            if (LevelControllerCO2.Instance.IsAllObjectsSleeping() && !LevelControllerCO2.Instance.isPaused)
            {
                StopAllCoroutines();
                GoCloud();
            }
            if (!LevelControllerCO2.Instance.isPaused)
            {
                cloudDelay -= 1;
            }
            yield return new WaitForEndOfFrame();
        }
        GoCloud();
    }

    IEnumerator CloudGoing()
    {
        while (transform.position.x < limitFlying)
        {
            var _pos = transform.position;
            _pos.x += speed;
            transform.position = _pos;
            if (framesSinceDrop == kakaDelay)
            {
                var cloudPos = transform.position;
                Vector3 _dropPos = cloudPos;
                _dropPos.x += x1;
                _dropPos.y += y1;
                var kaka = DropKaka(_dropPos);
                if (kaka != null)
                {
                    kakaArray.Add(kaka);
                }
                _dropPos.x = cloudPos.x + x2;
                _dropPos.y = cloudPos.y + y2;
                var kaka2 = DropKaka(_dropPos);
                if (kaka2 != null)
                {
                    kakaArray.Add(kaka2);
                }

                _dropPos.x = cloudPos.x + x3;
                _dropPos.y = cloudPos.y + y3;
                var kaka3 = DropKaka(_dropPos);
                if (kaka3 != null)
                {
                    kakaArray.Add(kaka3);
                }
                framesSinceDrop = 0;
            }
            framesSinceDrop++;
            kakaArray.RemoveAll(k => k == null);
            if (!coinLimitReached && _pos.x > xWhenCoinMustBeShow && MainFile.Instance.part == 2)
            {
                coinLimitReached = true;
                LevelControllerCO2.Instance.ShowCoin();
            }
            yield return new WaitForFixedUpdate();
        }
        cloudGoes = false;
        cloudDone = true;
        StartCoroutine(CheckIfKakaStillOnLevel());
    }
    private JKKaka DropKaka(Vector3 pPos)
    {
        if (kakaPrerenderArray.Count < (kakaPointer + 3))
        {
            return null;
        }
        var kaka = kakaPrerenderArray[kakaPointer];
        kaka.gameObject.SetActive(true);
        kaka.Init();
        kaka.transform.position = pPos;
        kakaPointer += 1;
        return kaka;
    }

    public void GoCloud()
    {
        if (cloudGoes || LevelControllerCO2.Instance.orangeIsDead) { return; }
        StartNonIdleAnimation("unic", "static");
        if (MainFile.Instance.part == 1)
        {
            _animation.ChangeDelayBetweenFrames(0.06f);
        }
        cloudGoes = true;
        LevelControllerCO2.Instance.CloudEndsWaiting();
        StartCoroutine(CloudGoing());
        SoundManager.Instance.PlaySound("cloud_" + UnityEngine.Random.Range(1, 4));
    }

    IEnumerator CheckIfKakaStillOnLevel()
    {
        while (kakaArray.Count > 0)
        {
            kakaArray.RemoveAll(k => k == null);
            yield return new WaitForEndOfFrame();
        }
        LevelControllerCO2.Instance.CloudStoppedAndNoMoreKaka();
    }
}
