using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using AI;
using System;

namespace meta.game {
	/// <summary>
	///  stages the program as to what moves are 
	/// </summary>
	public class Stage {
		/// <summary>
		/// members
		/// </summary>
		private string _stage_name;
		private e_stage_type _stage_type;
		private Texture2D background_texture;
		private List<Platform> _platforms;
		private Rectangle _world_bounds;
		private List<Vector2> _ball_spawn_points;
		private Vector2[] _angel_spawn_points;
		private Vector2[] _devil_spawn_points;
		public static Texture2D heaven_background;
		public static Texture2D earth_background;
		public static Texture2D hell_background;
		private Texture2D _current_background_texture;
		private List<AILink> _platform_links;

		/// <summary>
		/// properties
		/// </summary>
		public string stage_name {
			get { return _stage_name; }
		}

		public e_stage_type stage_type {
			get { return _stage_type; }
		}

		public AINavManager NavMeshManager { get; private set; }

		public List<Platform> Platforms {
			get { return _platforms; }
		}

		public List<Vector2> ball_spawn_points {
			get { return _ball_spawn_points; }
		}

		public Vector2[] angel_spawn_points {
			get { return _angel_spawn_points; }
		}

		public Vector2[] devil_spawn_points {
			get { return _devil_spawn_points; }
		}

		public List<AILink> platform_links {
			get { return _platform_links; }
		}

		/// <summary>
		/// Default constructor.
		/// Sets data to be empty and invalid.
		/// </summary>
		public Stage() {
			NavMeshManager = new AINavManager();
			_world_bounds = new Rectangle();
		}

		/// <summary>
		/// Gives the stage data to be copied over.
		/// </summary>
		/// <param name="stage_name">The name of the stage.</param>
		/// <param name="stage_type">The type of stage (heaven, earth, hell).</param>
		/// <param name="background">The background texture to use.</param>
		/// <param name="platforms">The list of platforms.</param>
		/// <param name="ball_spawn_points">Where the ball can spawn.</param>
		/// <param name="angel_spawn_points">Where the angel/devil can spawn.</param>
		/// <param name="devil_spawn_points">Where the angel/devil can spawn.</param>
		/// <param name="platform_links">Which platforms are linked with which platforms.</param>
		public void Load(string stage_name, e_stage_type stage_type, 
						Texture2D background, List<Platform> platforms, 
                        List<Vector2> ball_spawn_points, 
						Vector2[] angel_spawn_points,
						Vector2[] devil_spawn_points,
						List<AILink> platform_links) {
			_stage_name = stage_name;
			_stage_type = stage_type;
			background_texture = background;
			_platforms = platforms;
			_ball_spawn_points = ball_spawn_points;

			_angel_spawn_points = angel_spawn_points;
			_devil_spawn_points = devil_spawn_points;

			_platform_links = platform_links;

			// Only the left, right and bottom of these bounds are used by collision checks; the
			// top is never tested, so figures may rise above the stage freely.
			_world_bounds.X = 0;
			_world_bounds.Y = 0;
			_world_bounds.Width = 2000;

			//Get platform 'id' for unique id
			uint platformId = (uint)platforms.Count;

			//Add left and right bounds
			_platforms.Add(new Platform(-1000, -10000, 1112, 11000 + background_texture.Height, false, platformId++));
			// The right wall starts 112 in from the backdrop's right edge and the left wall ends
			// at -1000 + 1112 = 112, so both walls overlap the backdrop by 112 units and run 10000
			// units above it.
			_platforms.Add(new Platform(background_texture.Width - 112, -10000, 1000, 11000 + background_texture.Height, false, platformId++));

			// The floor's top sits a per-stage distance above the backdrop's bottom edge and spans
			// 1000 units past each side; a stage type outside these three cases gets no floor and
			// keeps a world height of zero.
			switch (stage_type) {
				case e_stage_type.HEAVEN_STAGE:
					_platforms.Add(new Platform(-1000, background_texture.Height - 70, 
						2000 + background_texture.Width, 10000, false, platformId++));
					_world_bounds.Height = 1978;
					break;
				case e_stage_type.EARTH_STAGE:
					_platforms.Add(new Platform(-1000, background_texture.Height - 115, 
						2000 + background_texture.Width, 10000, false, platformId++));
					_world_bounds.Height = 1933;
					break;
				case e_stage_type.HELL_STAGE:
					_platforms.Add(new Platform(-1000, background_texture.Height - 112,
						2000 + background_texture.Width, 10000, false, platformId++));
					_world_bounds.Height = 1936;
					break;
			}

			switch (stage_type) {
				case e_stage_type.HEAVEN_STAGE:
					_current_background_texture = heaven_background;
					break;
				case e_stage_type.EARTH_STAGE:
					_current_background_texture = earth_background;
					break;
				case e_stage_type.HELL_STAGE:
					_current_background_texture = hell_background;
					break;
			}

			// The navigation mesh is built after the walls and floor are appended, so it sees them
			// as platforms too.
			NavMeshManager.Construct(platforms, platform_links);
		}

		public void update(GameTime game_time) {
		}

		public void draw(SpriteBatch sprite_batch, Camera game_cam) {
			sprite_batch.Draw(background_texture, game_cam.calculate_draw_rectangle(
					0, 0, 2048, 2048),
					Color.White);

			//if in collision debugging mode..
			if (GameParams.instance.get(GameParams.ParameterRef.COLLISION_DEBUG) == 1.0) {
				//draw for each platform
				foreach (Platform p in _platforms) {
					Color draw_color;

					//if permeable, draw red
					//otherwise, draw green
					if (p.permeable) {
						draw_color = Color.Red;
					} else {
						draw_color = Color.Lime;
					}

					//draw it
					sprite_batch.Draw(BaseGameComponent.pixel, game_cam.calculate_draw_rectangle(
						p.x, p.y,
						p.width, p.height),
						draw_color);
				}
			}
			if ((int)GameParams.instance.get(GameParams.ParameterRef.AI_DEBUG_DRAW) == 1) {
				foreach (AINavNode n in NavMeshManager.Nodes) {
					Platform p = n.Platform;
					// Weights are ordered as one ball weight, then four each for the other
					// categories; the node cost calculation reads them by position.
					float[] heur = new float[] { GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_BALL),
                        GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE),
                        GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE),
                        GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE),
                        GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE),
                        GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_BALL),
                        GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_BALL),
                        GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_BALL),
                        GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_BALL),
                        GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_DEADLY_BALL),
                        GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_DEADLY_BALL),
                        GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_DEADLY_BALL),
                        GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_DEADLY_BALL), };
					var rect = game_cam.calculate_draw_rectangle(p.x, p.y, p.width, p.height);
					sprite_batch.Draw(BaseGameComponent.pixel, rect, GetNodeColor(n, heur));

					sprite_batch.DrawString(BaseGameComponent.font, n.Platform.id.ToString(), new Vector2(rect.Location.X, rect.Location.Y), Color.Black);
					sprite_batch.DrawString(BaseGameComponent.font, NavMeshManager.CalculateCostVal(n, heur, (PlayerIndex)(int)GameParams.instance.get(GameParams.ParameterRef.TEST_X)).ToString(), new Vector2(rect.Location.X + 25, rect.Location.Y), Color.Black);
				}
			}
		}

		/// <summary>
		/// Maps a node's cost onto a green-to-red ramp between a floor and a ceiling built from
		/// tuning values; if both are equal the division by zero gives an undefined colour.
		/// </summary>
		private Color GetNodeColor(AINavNode node, float[] heur) {
			float ball_influence = GameParams.instance.get(GameParams.ParameterRef.AI_BALL_INFLUENCE) * GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_BALL);
			float dude_deadlyball_influence = GameParams.instance.get(GameParams.ParameterRef.AI_DUDE_DEADLY_BALL_INFLUENCE) * GameParams.instance.get(GameParams.ParameterRef.AI_FIND_BALL_WEIGHT_DUDE_DEADLY_BALL);
			float cost_val = NavMeshManager.CalculateCostVal(node, heur, (PlayerIndex)(int)GameParams.instance.get(GameParams.ParameterRef.AI_PATH_FIELD_INDEX));

			float _min = GameParams.instance.get(GameParams.ParameterRef.AI_BASE_NODE_COST) + (2 * ball_influence);
			float _max = GameParams.instance.get(GameParams.ParameterRef.AI_BASE_NODE_COST) + (1 * dude_deadlyball_influence);
			float _dif = _max - _min;

			// Clamping keeps p within 0 to 1 so the byte casts stay in range; for example a cost
			// halfway between the limits gives red and green of 127.
			cost_val = Math.Min(Math.Max(cost_val, _min), _max);

			var p = (cost_val - _min) / _dif;
			var r = (byte)(255 * p);
			var g = (byte)(255 * (1 - p));

			Color c = new Color(0xFF, 0xFF, 0xFF);
			c.B = 0x00;
			c.R = r;
			c.G = g;

			return c;
		}

		public void draw_background(SpriteBatch sprite_batch, Camera game_cam) {
			sprite_batch.Draw(_current_background_texture,
				game_cam.calculate_draw_rectangle(-1024, -954, 4096, 4096), Color.White);
		}

		public void draw_background_during_transition(SpriteBatch sprite_batch, Camera game_cam, int start_x, int start_y) {
			sprite_batch.Draw(_current_background_texture,
				game_cam.calculate_draw_rectangle(start_x - 1024, start_y - 954, 4096, 4096), Color.White);
		}

		public void draw_during_transition(SpriteBatch sprite_batch, Camera game_cam, int start_x, int start_y) {
			sprite_batch.Draw(background_texture,
				game_cam.calculate_draw_rectangle(start_x, start_y, 2048, 2048), Color.White);
		}

		public static uint INVALID_COLLISION_ID = 999;
		/// <summary>
		/// This function makes sure that no object goes outside of the stage.
		/// In it's most basic form, objects need to say where they would be.
		/// If a stage doesn't fit the object in that position, it will move it.
		/// </summary>
		/// <param name="obj"></param>
		public void checkCollisions(GameObject obj, float frame_time) {
			if (!obj.can_collide) {
				return;
			}

			//Do world bounds
			if (obj.m_vPos.X < _world_bounds.Left) {
				obj.m_vPos.X = _world_bounds.Left;
				obj.horizontalCollision();
			} else if (obj.m_vPos.X + obj._width > _world_bounds.Right) {
				obj.m_vPos.X = _world_bounds.Right - obj._width;
				obj.horizontalCollision();
			}
			// Only the bottom edge is checked by position, yet the object is placed so its lower
			// edge sits on the bound, lifting it by its own height.
			if (obj.m_vPos.Y > _world_bounds.Bottom) {
				obj.m_vPos.Y = _world_bounds.Bottom - obj._height;
				obj.verticalCollision(INVALID_COLLISION_ID);

			}

			const float small_value = 0.001f;
			CollisionBox box = obj.collision_bounds();
			Vector2 obj_center = box.center();
			obj_center.X += obj.m_vPos.X;
			obj_center.Y += obj.m_vPos.Y;

			// check jumping-through and platform collisions
			//for each platform..
			float _epsilon = 0.001f;
			float _cvt;
			float _cvb;
			float _cpl;
			float _cpr;
			int _hc;
			int _vc;
			foreach (Platform p in _platforms) {
				//check if it would be inside of us
				if (is_colliding(obj.m_vPos, box, p)) {
					//If we are colliding with a non-permeable platform, we need to see _how.
					if (!p.permeable) {

						// Side of approach is judged from last frame's position: _cvt and _cvb
						// hold the object's near and far edge on one axis, _cpl and _cpr the
						// platform's, shrunk by epsilon so that merely touching edges still count
						// as outside.
						_cvt = obj.m_vPrevPos.X + box.X;
						_cvb = _cvt + box.Width;
						_cpl = p.x;
						_cpr = _cpl + p.width;

						_cpl += _epsilon;
						_cpr -= _epsilon;

						_hc = 0;

						if (_cvb <= _cpl) {//obj from left to right
							_hc = -1;
						}
						if (_cvt >= _cpr) {//obj from right to left
							_hc = 1;
						}

						_cvt = obj.m_vPrevPos.Y + box.Y;
						_cvb = _cvt + box.Height;
						_cpl = p.y;
						_cpr = _cpl + p.height;

						_cpl += _epsilon;
						_cpr -= _epsilon;

						_vc = 0;

						if (_cvb <= _cpl) {//obj from above platform - up to down
							_vc = -1;
						}
						if (_cvt >= _cpr) {//obj from below platform - down to up
							_vc = 1;
						}

						// A vertical approach wins over a horizontal one; side pushing only
						// happens when last frame the object overlapped the platform's height
						// band.
						if (_vc == 0) {//obj nearby platform
							if (_hc > 0) {
								obj.m_vPos.X = p.x + p.width - box.X;
								obj.horizontalCollision();
							}
							else if (_hc < 0) {
								obj.m_vPos.X = p.x - box.X - box.Width;
								obj.horizontalCollision();
							}
						}
						else if (_vc > 0) {//obj from bottom|below
							obj.m_vPos.Y = p.y + p.height - box.Y;
							// Hitting a ceiling reports the invalid id, so the object is not
							// treated as standing on that platform.
							obj.verticalCollision(INVALID_COLLISION_ID);
						}
						else if (_vc < 0) {//obj from up|above
							obj.m_vPos.Y = p.y - (box.Height) - box.Y;
							obj.verticalCollision(p.id);
						}
						else {
							float cx = 0.5f * (box.Width + p.width) - Math.Abs(obj_center.X - p.center.X);
							float cy = 0.5f * (box.Height + p.height) - Math.Abs(obj_center.Y - p.center.Y);
							obj.m_vPos.X -= cx;
							obj.m_vPos.Y -= cy;
						}
					}
					//Otherwise, we simply check to see if we were above it last frame. If we were, we snap to it regardless of how we came in contact with it.
					else {//otherwise, see if we're in its permeable x bounds and 'jump' to the top of the platform.
						//If we were above the platform previously..
						if ((obj.m_vPrevPos.Y + box.Y + box.Height <= p.y + small_value)
							&& (obj.m_vPos.Y + box.Y + box.Height >= p.y - small_value)) {
							//Snap on top
							obj.SetPos(obj.m_vPos.X, p.y - box.Y - box.Height);
							obj.verticalCollision(p.id);
						}
					}
				}
			}
		}

		/// <summary>
		/// Helper function check for collision.
		/// </summary>
		/// <param name="pos">World position.</param>
		/// <param name="obj">Object bounding box.</param>
		/// <param name="p">Platform.</param>
		/// <returns></returns>
		private bool is_colliding(Vector2 pos, CollisionBox obj, Platform p) {
			// Edges that merely touch count as colliding, since every test uses strict comparison.
			if (pos.X + obj.X > p.x + p.width) {
				return false;
			}
			if (pos.X + obj.X + obj.Width < p.x) {
				return false;
			}
			if (pos.Y + obj.Y > p.y + p.height) {
				return false;
			}
			if (pos.Y + obj.Y + obj.Height < p.y) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks to see if there is any platform between 2 different people.
		/// </summary>
		/// <param name="player"></param>
		/// <param name="target"></param>
		/// <returns>If the line of sight collides with no platform</returns>
		public bool HasLineOfSight(Dude player, Dude target) {
			CollisionBox plrBox = player.collision_bounds();
			Vector2 vFrom = plrBox.center() + player.m_vPos;
			Vector2 vTo = target.collision_bounds().center() + target.m_vPos;

			// The ray length is measured between the box centres before the vertical offsets are
			// added, so the tested distance can differ a little from the offset ray span.
			float dist = Vector2.Distance(vFrom, vTo);

			vFrom.Y += player.collision_bounds_y_offset();
			vTo.Y += target.collision_bounds_y_offset();

			Vector2 dir = vTo - vFrom;
			dir.Normalize();

			// Two parallel rays, offset to each side by this amount, stand in for a body's width;
			// sight is blocked if either ray hits a platform.
			float _offset_l_or_r = 29.12f;
			//Scale and rotate to perpendicular
			Vector2 ppdir = new Vector2(-dir.Y, dir.X) * _offset_l_or_r;

			// When looking upward one-way platforms are ignored, since a figure can pass up
			// through them.
			bool skipPermeable = dir.Y < 0.0f;
			Ray r1 = new Ray();
			r1.Position.X = vFrom.X + ppdir.X;
			r1.Position.Y = vFrom.Y + ppdir.Y;
			r1.Position.Z = 0.0f;
			r1.Direction.X = dir.X;
			r1.Direction.Y = dir.Y;
			r1.Direction.Z = 0.0f;
			Ray r2 = new Ray();
			r2.Position.X = vFrom.X - ppdir.X;
			r2.Position.Y = vFrom.Y - ppdir.Y;
			r2.Position.Z = 0.0f;
			r2.Direction.X = dir.X;
			r2.Direction.Y = dir.Y;
			r2.Direction.Z = 0.0f;

			BoundingBox box = new BoundingBox();
			foreach (Platform p in _platforms) {
				if (skipPermeable && p.permeable)
					continue;

				box.Min.X = p.x;
				box.Min.Y = p.y;
				box.Min.Z = 0.0f;

				box.Max.X = p.x + p.width;
				box.Max.Y = p.y + p.height;
				box.Max.Z = 0.0f;

				var intersects_r1 = box.Intersects(r1);
				var intersects_r2 = box.Intersects(r2);

				// A hit counts only when nearer than the target; a platform behind the target does
				// not block sight.
				if ((intersects_r1 != null && intersects_r1 < dist) ||
					(intersects_r2 != null && intersects_r2 < dist)) {
					return false;
				}
			}

			return true;
		}
	
	} // end of class
} // end of namespace
