using UnityEngine.UI;

/// <summary>
/// Se encarga de sustituir los "%n" por nombres de personajes, y de hacer que se actualice cada vez que se
/// reactive el game object (que se cierre una ventana), útil para la traducción de nombres.
/// </summary>
public class CGameText : CText
{
    private string _originalText;
    private bool _disabled;

    public override void Awake()
    {
        base.Awake();
        // The unfilled text is stored once, so names can be filled in again from the template, for
        // example after a language change.
        _originalText = GetText();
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
        // Start handles the first fill; afterwards, it is filled again only after a real disable.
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
        SetText(CStringConstants.FillText(_originalText));
    }
}
