/*
 * Runs a screen change by keeping two components alive at once. PrepareTransition stores them and
 * loads the target if it is not already running. Each frame both are drawn and updated until the
 * outgoing one reports IsTransitionComplete. Then the outgoing one is unloaded, the game switches
 * its current component to the incoming type, and this component unloads itself. PrepareTransition
 * must run before update or draw, since both use the stored components.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using engine.input;

namespace meta.game
{
    class TransitionComponent : Component
    {
        Component _PreviousComponent;
        Component _NextComponent;

        /// <summary>
        /// Milliseconds left during which the button polls are also made before the incoming
        /// component updates; it is reset from game parameters on each load.
        /// </summary>
        int _BlockInputTimer;

        public TransitionComponent()
        {
        }

        public override void initialize()
        {
        }

        public void PrepareTransition(Component from, Component to)
        {
            _PreviousComponent = from;
            _NextComponent = to;

            // The outgoing component's type is passed as the previous type.
            if (!_NextComponent.running)
                _NextComponent.load(_PreviousComponent._type);
        }

        public override void load(e_component_type last)
        {
            base.load(last);

            _BlockInputTimer = (int)GameParams.instance.get(GameParams.ParameterRef.TRANSITION_INPUT_BLOCK_TIME);
        }

        public override void draw(SpriteBatch sprite_batch)
        {
            // The incoming component is drawn second, so it appears over the outgoing one.
            _PreviousComponent.draw(sprite_batch);
            _NextComponent.draw(sprite_batch);
        }

        private void completeTransition()
        {
            _PreviousComponent.unload();
            BaseGameComponent.instance.OverrideCurrentComponent(_NextComponent._type);
            unload();
        }

        public override void update(GameTime game_time)
        {
            // This is checked before any update, so on the finishing frame neither component
            // updates.
            if (_PreviousComponent.IsTransitionComplete())
            {
                completeTransition();
                return;
            }

            // Milliseconds is only the 0 to 999 part of the span. For example, a 500 ms block time
            // at 16 ms frames lasts 32 frames.
            _BlockInputTimer -= game_time.ElapsedGameTime.Milliseconds;
            if (_BlockInputTimer > 0)
            {
                c_input_manager.APressed();
                c_input_manager.BPressed();
                c_input_manager.XPressed();
                c_input_manager.YPressed();
                c_input_manager.StartPressed();

                c_input_manager.UpPressed();
                c_input_manager.DownPressed();
                c_input_manager.LeftPressed();
                c_input_manager.RightPressed();
            }

            _NextComponent.update(game_time);

            // The polls are repeated after the incoming update, before the outgoing component
            // updates; their results are discarded.
            c_input_manager.APressed();
            c_input_manager.BPressed();
            c_input_manager.XPressed();
            c_input_manager.YPressed();
            c_input_manager.StartPressed();

            c_input_manager.UpPressed();
            c_input_manager.DownPressed();
            c_input_manager.LeftPressed();
            c_input_manager.RightPressed();


            _PreviousComponent.update(game_time);

        }

        public override bool IsTransitionComplete()
        {
            // Always true, so a transition out of this component completes on its first update.
            return true; // not intended to transition into this level
        }

    }
}
