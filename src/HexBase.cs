using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Terrain hex. gameManager assigns correlativo at start, and ParedHexHijo walls also read
/// puntosMovimiento.
/// </summary>
public class HexBase : MonoBehaviour
{
    public int correlativo;
    //Para mover en varios puntos de movimiento (y agua)
    //Colocar puntosMovimiento = 2; //para bosques y casillas de 2 puntos de movimiento
    //Colocar puntosMovimiento = 0; //para deshabilitar casillas

    public int puntosMovimiento = 1;//permite mover en esa casilla como mínimo (sumando los puntos, no todo en uno)
    public GameObject Explorador;
    /// <summary>
    /// Needs at least three entries: 0 is the idle look that clearTable restores, 1 marks a
    /// reachable hex, 2 a hostile one.
    /// </summary>
    public Material[] material;
    public GameObject hexUI;
    public List<GameObject> trayectoriaDibujada;
    public GameObject playerOver;
    public bool hostil;

    void OnTriggerStay(Collider other)
    {
        // While playerOver is empty (at first, or after clearTable nulls it) any explorer may mark
        // the hex; otherwise only one whose fuente is that player.
        if (other.tag == "Explorer" && (other.gameObject.GetComponent<Explorer>().fuente == playerOver || !playerOver))//Hex shows selected
        {
            hexUI.GetComponent<Renderer>().material = material[1];
            Explorador = other.gameObject;
        }

        if (other.tag == "desMarcar" & hostil)//Hex shows selected
        {
            hexUI.GetComponent<Renderer>().material = material[0];
            hostil = false;
        }

        if (other.tag == "Player")//traigo al player que señalizó este hexágono
        {
            playerOver = other.gameObject;
        }

        // & binds tighter than &&, so once the tag matches, the source comparison and playerOver
        // existing must both hold.
        if (other.tag == "ExplorerAMENAZA" && other.gameObject.GetComponent<ExplorerAMENAZA>().fuente != playerOver & playerOver)//Hex shows selected
        {
            hexUI.GetComponent<Renderer>().material = material[2];
            hostil = true;
        }
    }
    //Al pasar por este hexagono, Muestra el hexagono que tiene la hitbox del explorador que se posa sobre el
    public void SetTrayectory() //Selecciona al jugador que estás moviendo, usando su explorer para enviarlo a que marque el mapa de posiciones
    {
        if (Explorador != null && Explorador.GetComponent<Explorer>().fuente.GetComponent<Player>().canMov & !Explorador.GetComponent<Explorer>().fuente.GetComponent<Player>().isMovng)
        {
            // Shares the explorer's list object rather than copying it. Destroyed explorers
            // compare equal to null and are skipped.
            trayectoriaDibujada = Explorador.GetComponent<Explorer>().Trayectoria;
            foreach (GameObject explorador in trayectoriaDibujada)
            {
                if (explorador != null)
                {
                    explorador.GetComponent<Explorer>().posado = true;
                }
            }
        }
    }
    //Al seleccionar de entre los hexagonos posibles, dibuja la trayectoria indicada y envia el resultado al player UwU
    public void SetMovement()
    {
        // movementSafe must also be false. Once isMovng is set, later clicks are ignored until it
        // clears.
        if (Explorador != null && Explorador.GetComponent<Explorer>().fuente.GetComponent<Player>().canMov & !Explorador.GetComponent<Explorer>().fuente.GetComponent<Player>().isMovng & !Explorador.GetComponent<Explorer>().fuente.GetComponent<Player>().movementSafe)
        {
            Explorador.GetComponent<Explorer>().fuente.GetComponent<Player>().Trayectoria = Explorador.GetComponent<Explorer>().Trayectoria;
            Explorador.GetComponent<Explorer>().fuente.GetComponent<Player>().isMovng = true;
            Explorador.GetComponent<Explorer>().fuente.GetComponent<Player>().CapacidadDeMovimientoCurrent = Explorador.GetComponent<Explorer>().CapacidadDeMovimiento;
            Explorador.GetComponent<Explorer>().fuente.GetComponent<Player>().currentSpeed = Explorador.GetComponent<Explorer>().fuente.GetComponent<Player>().speedMax;
        }
    }
}
