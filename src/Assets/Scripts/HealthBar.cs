/*
 * Shows a player's life as two bars: barInmediat jumps to current health, while bar drains toward
 * it after StartLifeDiscount.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HealthBar : MonoBehaviour
{

    public Player StatsContainer;

    [Header("life Bar")]
    public Image bar;
    public Image barInmediat;
    public float health;
    public float Starthealth;
    public float currentBar;   

    public float barSpeed=1.5f;

    public bool vida;
    public bool vida2;

    public float vidaDiscountTimer = 2;

    void Start()
    {
        Starthealth = StatsContainer.vida;
        currentBar = Starthealth;
        health = StatsContainer.vida;         
    }

    public void StartLifeDiscountCall(){
        Invoke("StartLifeDiscount",vidaDiscountTimer);
    }
    public void StartLifeDiscount(){        
        vida=true;        
    }

    public void StartLifeDiscount2(){        
        vida2=true;        
    }

    void Update()
    {         
        // vida2 pulls live health each frame until the drain finishes and clears it.
        if(vida2){
            health = StatsContainer.vida;
        }
        if(vida){            
            if(currentBar>health){
                // Falls by barSpeed each frame, not scaled by time. Example: 35 to 20 at 1.5 takes
                // 10 frames, then the else branch snaps and stops.
                currentBar-=barSpeed;
            }else{
                currentBar = health;                
                vida=false;
                vida2 = false;
            }
        }
        bar.fillAmount = currentBar / Starthealth;
        barInmediat.fillAmount = health / Starthealth;
    }
}
