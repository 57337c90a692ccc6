/*
 * Abstract base for game screens: subclasses supply initialize, update, draw and
 * IsTransitionComplete, while load and unload toggle running.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace meta.game
{
    public abstract class Component
    {
        public e_component_type _type;      // Which component this is
        private bool _running;              // Is the component currently loaded

        public abstract void initialize();
        public abstract void update(GameTime game_time);
        public abstract void draw(SpriteBatch sprite_batch);
        public abstract bool IsTransitionComplete();

        public Component(e_component_type type)
        {
            _type = type;
        }

        /// <summary>
        /// The parameterless constructor leaves _type at its default value.
        /// </summary>
        public Component()
        {
            _running = false;
        }

        public bool running
        {
            get { return _running; }
        }

        /// <summary>
        /// Overrides must call base.load and base.unload, or running stops reflecting whether the
        /// component is loaded.
        /// </summary>
        public virtual void load(e_component_type last)
        {
            _running = true;
        }

        public virtual void unload()
        {
            _running = false;
        }
    }
}
