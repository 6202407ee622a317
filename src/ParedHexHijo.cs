using UnityEngine;

public class ParedHexHijo : MonoBehaviour
{
    public GameObject parent;
    public float puntosMovimientoPromedio;
    private int puntosPropios;
    public int obstacleType; //0 wall 1 river 2 shadow
    public float depotTimer = 0.1f;


    // Start is called before the first frame update
    void Start()
    {
        // parent must be set and carry a HexBase before Start. Both values begin at the parent's
        // cost.
        puntosMovimientoPromedio = puntosPropios = parent.GetComponent<HexBase>().puntosMovimiento;
        Invoke("Desemparentar", depotTimer);
    }
    void OnTriggerStay(Collider other)
    {
        if(other.tag == "HexWall") //la pared no se contagia del objeto HexBase, por lo tanto, no puede usar la mezcla de puntos de movimiento (es remedo con los rios y las sombras/bosques) elimina la pared del correlativo superior.
        {
            // The higher correlativo survives. With equal values the else branch runs and this
            // wall destroys itself.
            if(other.GetComponent<ParedHexHijo>().parent.GetComponent<HexBase>().correlativo < parent.GetComponent<HexBase>().correlativo) //el que tenga un correlativo mayor elimina el objeto menor
            {
                Destroy(other.gameObject);
            }else
            {
                Destroy(gameObject);
            }
        }

        if (other.tag == "HexBase" && other.gameObject != parent)
        {
            // Float average with whichever neighbour triggers, e.g. own 1 and neighbour 2 give
            // 1.5. Each new neighbour overwrites the value.
            puntosMovimientoPromedio = (puntosPropios + other.GetComponent<HexBase>().puntosMovimiento) / 2f;
        }
    }
    public void Desemparentar()
    {
        // Throws if no object is tagged deposito. The parent field keeps the hex reference after
        // reparenting.
        transform.SetParent(GameObject.FindGameObjectWithTag("deposito").transform);
    }

}
