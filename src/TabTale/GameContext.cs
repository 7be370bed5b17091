/*
 * Binds the game's services into the StrangeIoC injector and maps each signal to the command that
 * runs when it is dispatched. GameData is bound to the one instance made here, whose constructor
 * also sets GameData.Instance, so injected and static access share it. Interface bindings marked
 * ToSingleton give one instance, made on first request. The MonoBehaviour services are added as
 * components on the context view's object, the GameRoot, which stays across scenes, and are bound
 * as values.
 */
using UnityEngine;
using strange.extensions.context.impl;
using TabTale.Publishing;
using TabTale.Zenmenia;

namespace TabTale
{
    // Signals, models and plain services not bound here are shared one per class by the injector.
    public class GameContext : Context
    {
        public GameContext(ContextView view) : base(view)
        {
        }

        protected override void mapBindings()
        {
            GameObject root = contextView.gameObject;

            injectionBinder.Bind<GameData>().ToValue(new GameData());
            injectionBinder.Bind<IModalityManager>().To<ModalityManager>().ToSingleton();
            injectionBinder.Bind<IRateUsService>().To<RateUsService>().ToSingleton();
            injectionBinder.Bind<ILocationManager>().To<LocationManager>().ToSingleton();
            injectionBinder.Bind<IRewardedAds>().To<RewardedAds>().ToSingleton();

            BackButtonService backButtonService = root.AddComponent<BackButtonService>();
            // Bound under both the interface and the concrete type, so either request gets this
            // same component.
            injectionBinder.Bind<IBackButtonService>().ToValue(backButtonService);
            injectionBinder.Bind<BackButtonService>().ToValue(backButtonService);
            injectionBinder.Bind<GameMainController>().ToValue(root.AddComponent<GameMainController>());
            injectionBinder.Bind<SoundManager>().ToValue(root.AddComponent<SoundManager>());

            // Each dispatch runs a new command with the signal's arguments injected, for example
            // RequestRewardedAdsSignal's GameElementData becoming
            // RequestRewardedAdsCommand.elementData.
            commandBinder.Bind<GameLoadLevelSignal>().To<GameLoadLevelButtonCommand>();
            commandBinder.Bind<GameLoadMyStatusSignal>().To<GameLoadMyStatusCommand>();
            commandBinder.Bind<GameShowMiniStoreSignal>().To<GameShowMiniStoreCommand>();
            commandBinder.Bind<GameShowNormalStoreSignal>().To<GameShowNormalStoreCommand>();
            commandBinder.Bind<GameShowRateUsSignal>().To<GameShowRateUsCommand>();
            commandBinder.Bind<GameMegaMorphSignal>().To<GameMegaMorphCommand>();
            commandBinder.Bind<GameDesignDressSignal>().To<GameDesignDressCommand>();
            commandBinder.Bind<GameDesignSkinColorByColorSignal>().To<GameDesignSkinColorByColorCommand>();
            commandBinder.Bind<GameDesignFaceliftSignal>().To<GameDesignFaceliftCommand>();
            commandBinder.Bind<GameDesignSkinColorByTextureSignal>().To<GameDesignSkinColorByTextureCommand>();
            commandBinder.Bind<GameForParentSignal>().To<GameForParentButtonCommand>();
            commandBinder.Bind<GamePhoneMessageSignal>().To<GamePhoneMessageCommand>();
            commandBinder.Bind<RequestRewardedAdsSignal>().To<RequestRewardedAdsCommand>();
            commandBinder.Bind<RequestAssetIconSignal>().To<RequestAssetIconCommand>();
        }
    }
}
