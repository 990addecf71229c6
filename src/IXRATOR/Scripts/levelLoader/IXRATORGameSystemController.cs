using System.Collections;
using UnityEngine;

// The level's controller: once the level has loaded it shows the equipment screen (asking the logged-in player's wallet
// for its gems) and generates the level's dimension meanwhile, then, with the wallet's answer in, lets the player
// start. When the player starts (the screen's start button or its countdown finalizes the equipment), the player's ship
// takes the chosen equipment and the player's input, and OnLevelStarted is raised.
public class IXRATORGameSystemController : GameSystemController
{
    public static event System.Action OnLevelStarted;

    public IXRATOREquipmentScreen EquipmentScreen;
    public ProceduralLevelGenerator LevelGenerator;

    IEnumerator Start()
    {
        EquipmentScreen.Show(gameObject.scene.name);
        bool walletAnswered = !HODLController.UserLoggedIn;
        if (HODLController.UserLoggedIn) StartCoroutine(HODLRestService.Instance._RetrieveWalletDataRestAPI("Gem Fighter", (_, _, _) => walletAnswered = true));
        LevelGenerator.GenerateLevel();
        yield return new WaitUntil(() => LevelGenerator.GenerationFinished && walletAnswered);
        EquipmentScreen.AllowStart();
        yield return new WaitUntil(() => EquipmentScreen.EquipingDone);

        GamePlayStatics.CurrentPlayer.LoadEquipment();
        GamePlayStatics.CurrentPlayer.Interactible = true;
        OnLevelStarted?.Invoke();
    }
}
