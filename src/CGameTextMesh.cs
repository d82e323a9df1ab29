using UnityEngine;

/// <summary>
/// Se encarga de sustituir los "%n" por nombres de personajes, y de hacer que se actualice cada vez que se
/// reactive el game object (que se cierre una ventana), útil para la traducción de nombres. Este esta especializado
/// para el objeto TextMesh.
/// </summary>
public class CGameTextMesh : MonoBehaviour
{
    private TextMesh _text;
    private string _originalText;
    private bool _disabled;

    private void Awake()
    {
        _text = GetComponent<TextMesh>();
        // The TextMesh is required; the template is taken from its text at Awake.
        _originalText = _text.text;
        _disabled = false;
    }

    /// <summary>
    /// Asigna el nombre correcto a cada referencia.
    /// </summary>
    public void Start()
    {
        FillText();
    }

    /// <summary>
    /// Actualiza el texto cuando se reactiva el game object.
    /// </summary>
    public void OnEnable()
    {
        // Filling again only after OnDisable keeps this from doing the same work as Start on the
        // first enable.
        if (_disabled)
        {
            FillText();
            _disabled = false;
        }
    }

    

    /// <summary>
    /// Se marca el estado para que se actualicen los nombres al volver a activarse.
    /// </summary>
    private void OnDisable()
    {
        _disabled = true;
    }

    /// <summary>
    /// Sustituye los placeholders por los nombres de los personajes en el idioma correcto.
    /// </summary>
    public void FillText()
    {
        _text.text = CStringConstants.FillText(_originalText);
    }
}
