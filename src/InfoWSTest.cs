/*
 * Starts the notification websocket through InfoWSResultService when the component's Start runs.
 */
using UnityEngine;

class InfoWSTest : MonoBehaviour
{
    void Start()
    {
        Create();
    }

    void Update()
    {

    }

    private void Create()
    {
        InfoWSResultService infoWSResultService = SF.Get<InfoWSResultService>();

        infoWSResultService.Run();
    }
}
