/*
 * Unity component holding a Text reference named coins, plus an AddCoinsM method.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddCoins : MonoBehaviour
{

    public Text coins;

    private void Awake()
    {
    }

    void Start()
    {
    }

    public void AddCoinsM()
    {
    }
}
