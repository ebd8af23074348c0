using UnityEngine;

//класс для управления дропом бомбы.
public class JKBombDrop : JKBomb
{
    void Start()
    {
        InitBomb();
        _animation.SetConcreteFrame("oneFrameForDrop", 0);
    }

    //этот метод запускает анимацию кружка с треугольником, когда производится дроп предмета (после запуска, предмет можно использовать)
    void StartIdleForDropMessage()
    {
        StartIdleAnimations();
        CanFitil();
    }
}
