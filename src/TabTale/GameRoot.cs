using strange.extensions.context.impl;

namespace TabTale
{
    // The game's start: the root object lives across scenes and owns the context.
    public class GameRoot : ContextView
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            context = new GameContext(this);
        }
    }
}
