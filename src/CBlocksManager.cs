using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Este clase refiere un manejador de bloques usados en la decoración de los niveles
/// </summary>
public class CBlocksManager : MonoBehaviour
{
    /// <summary>
    /// Cámara de la escena.
    /// </summary>
    [SerializeField]
    private Camera _camera;

    /// <summary>
    /// Instancia del propio manejador de bloques, para acceso en otras clases.
    /// </summary>
    public static CBlocksManager Inst = null;

    /// <summary>
    /// Referencia del objeto que será el bloque a duplicar.
    /// </summary>
    public GameObject _blockAsset;

    /// <summary>
    /// Lista de bloques a instanciar.
    /// </summary>
    private List<Transform> _blockList;

    /// <summary>
    /// Margen de borrado de bloques, fuera de la camara del juego.
    /// </summary>
    public float _createMargin;

    /// <summary>
    /// Número total de bloques a instanciar antes de comenzar.
    /// </summary>
    public int _totalBlocks;

    /// <summary>
    /// Tamaño que contiene el bloque instanciado (ancho y alto).
    /// </summary>
    private float _blocksSize;

    /// <summary>
    /// Índice del último bloque de la lista del manager.
    /// </summary>
    private int _lastBlockIndex;

    /// <summary>
    /// Índice del primer bloque de la lista del manager.
    /// </summary>
    private int _firstBlockIndex;

    /// <summary>
    /// Velocidad de scroll al mover los bloques.
    /// </summary>
    public float _moveSpeed;

    /// <summary>
    /// Dirección de movimiento de los bloques del manager.
    /// </summary>
    public bool _moveRightOrLeft;

    /// <summary>
    /// Método Awake que se ejecuta a cada inicio del script, registra la instancia.
    /// </summary>
    private void Awake()
    {
        Inst = this;
    }

    /// <summary>
    /// Método Start que se llama la primera vez que se ejecuta cada escena.
    /// </summary>
    private void Start()
    {
        _blockList = new List<Transform>();

        // Blocks start at the left edge of the screen, at mid height, on the manager's depth
        // plane, and are laid out one block width apart.
        float zDistance = Mathf.Abs(transform.position.z - _camera.transform.position.z);
        Vector3 border = _camera.ScreenToWorldPoint(new Vector3(0, Screen.height / 2, zDistance));

        for (int i = 0; i < _totalBlocks; i++)
        {
            // Creando un bloque ubicado en (0,0,0).
            GameObject block = Instantiate(_blockAsset, Vector3.zero, Quaternion.identity);
            // Estableciendo su padre.
            block.transform.SetParent(gameObject.transform);
            // Añadiéndolo a la lista.
            _blockList.Add(block.transform);
            // Asignando tamaño del bloque.
            Vector2 spriteSize = _blockList[i].GetComponent<SpriteRenderer>().sprite.rect.size;
            Vector2 blockSize = spriteSize / _blockList[i].GetComponent<SpriteRenderer>().sprite.pixelsPerUnit;
            // The width is the last block's sprite size in world units times its scale. Every
            // block is assumed to share it, because the wrap step moves blocks by _blocksSize *
            // count.
            _blocksSize = blockSize.x * _blockList[i].localScale.x;
            // Estableciendo posición.
            _blockList[i].position = border + Vector3.right * _blocksSize * i;
        }

        _lastBlockIndex = _blockList.Count - 1;
        _firstBlockIndex = 0;
    }

    /// <summary>
    /// Método Update que se ejecuta en cada fotograma.
    /// </summary>
    private void Update()
    {
        // All blocks move by the same amount. The Translate call uses local axes, and a negative
        // _moveSpeed moves them left.
        for (int i = 0; i < _totalBlocks; i++)
        {
            _blockList[i].Translate(Vector3.right * _moveSpeed * Time.deltaTime);
        }

        if (_moveRightOrLeft)
        {
            CheckBlockMoveToRight();
        }
        else
        {
            CheckBlockMoveToLeft();
        }
    }

    /// <summary>
    /// Método para el movimiento de los bloques creados hacia la derecha y comprobación del último bloque en la lista.
    /// Si sale por la derecha, se le coloca al principio.
    /// </summary>
    private void CheckBlockMoveToRight()
    {
        // _moveRightOrLeft has to match the sign of _moveSpeed; otherwise the wrap check is made
        // on the wrong edge and blocks never get recycled.
        float borderRight = _camera.ScreenToWorldPoint(new Vector3(Screen.width, 0)).x + _createMargin;
        Transform lastBlock = _blockList[_lastBlockIndex];
        float blockLeft = lastBlock.position.x - _blocksSize / 2;

        if (blockLeft > borderRight)
        {
            // Shifting a block back by the total width of the strip puts it just in front of the
            // first one. With 5 blocks of width 2, that is 10 units.
            lastBlock.position = new Vector3(lastBlock.position.x - _blocksSize * _blockList.Count, lastBlock.position.y, lastBlock.position.z);
            if (_lastBlockIndex - 1 < 0)
            {
                // The index wraps around, so the block to the left of the one just moved becomes
                // the next to check.
                _lastBlockIndex = _blockList.Count - 1;
            }
            else
            {
                _lastBlockIndex--;
            }
        }
    }

    /// <summary>
    /// Método para el movimiento de los bloques creados hacia la izquierda y comprobación del primer bloque en la lista.
    /// Si sale por la izquierda, se le coloca al final.
    /// </summary>
    private void CheckBlockMoveToLeft()
    {
        float borderLeft = _camera.ScreenToWorldPoint(new Vector3(0, 0)).x - _createMargin;
        Transform firstBlock = _blockList[_firstBlockIndex];
        float blockRight = firstBlock.position.x + _blocksSize / 2;

        if (blockRight < borderLeft)
        {
            // Sending the first block forward by the total width of the strip puts it after the
            // last one, and then the index moves on in a circle.
            firstBlock.position = new Vector3(firstBlock.position.x + _blocksSize * _blockList.Count, firstBlock.position.y, firstBlock.position.z);

            if (_firstBlockIndex + 1 == _blockList.Count)
            {
                _firstBlockIndex = 0;
            }
            else
            {
                _firstBlockIndex++;
            }
        }
    }
}
