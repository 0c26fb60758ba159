/*
 * Scenario tests for creatures, AI behaviours, pickups, kick responders, bullets and the player,
 * each building a small scene inside Scenes.Load with the helpers at the bottom. Each test then
 * drives the scene with Host.Step, Host.Run, axes and button presses, and checks positions,
 * velocities, health, states and messages. The physics is the stub's: unrotated boxes, gravity off
 * on every Box unless a test turns it back on, and friction only on what a body rests on. Each
 * test ends by requiring Host.Exceptions to be empty, so a run that records an exception fails
 * even when the other checks pass.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CreatureTests
{
    [Fact]
    public void EntityMovesCarriesBlinksAndSounds()
    {
        EntityController walker = null, flyer = null;
        AudioSource sound = null;
        CarryableObject prop = null;
        Scenes.Load(() =>
        {
            walker = Entity(V(0, 0, 0), "Untagged", Anim(AnimId.Idle), Anim(AnimId.Walk), Anim(AnimId.Blink, 6));
            walker.BlinkTimeMin = walker.BlinkTimeMax = 1f;
            flyer = Entity(V(5, 0, 0));
            flyer.Flying = true;
            flyer.Sound = sound = Scenes.Track("Bark", 0.5f);
            flyer.SoundTimeMin = flyer.SoundTimeMax = 1f;
            prop = Prop(V(3, 0, 0));
        });
        Host.Step();
        walker.CarryObject(prop.gameObject);
        Body(walker).velocity = V(0, 2, 0);
        walker.EntityMoveDirection = flyer.EntityMoveDirection = V(0, 1, 1);
        walker.EntityFaceDirection = Vector3.right;
        Host.Step();
        // The walker's velocity (0,2,0) and move (0,1,1) give (0,2,5): a walker keeps its vertical
        // speed and takes only the horizontal part of the move at 5 per second. The flyer takes
        // the whole unnormalised direction, (0,5,5). Gravity is off on both bodies, so y stays at
        // 2.
        Near(V(0, 2, 5), Body(walker).velocity);
        Near(V(0, 5, 5), Body(flyer).velocity);
        Near(Vector3.right, walker.transform.forward);
        Assert.Equal(AnimId.Walk, walker.ActiveAnimId);
        Near(walker.transform.position, prop.transform.position);
        var collider = prop.GetComponent<Collider>();
        // While carried, the prop sits at the carrier's position with its collider off, its body
        // kinematic and its layer Offscreen. Dropping it restores the collider, the physics and
        // the Prop layer.
        Assert.Equal((false, true, Const.Layer.Offscreen), (collider.enabled, Body(prop).isKinematic, prop.gameObject.layer));
        walker.DropCarriedObject();
        Assert.Equal((true, false, Const.Layer.Prop), (collider.enabled, Body(prop).isKinematic, prop.gameObject.layer));
        walker.EntityMoveDirection = flyer.EntityMoveDirection = Vector3.zero;
        // The blink and sound waits are both pinned to 1 s. By about 0.85 s nothing has started,
        // and by 1.05 s the blink runs and the 0.5 s clip plays. The clip is silent at 2.35 s and
        // plays at 2.65 s, which fits only if the next 1 s wait counts from the clip's end (about
        // 1.5 + 1 = 2.5 s), not from its start.
        Host.Run(0.85f);
        Assert.False(sound.isPlaying);
        Host.Run(0.2f);
        Assert.Equal(AnimId.Blink, walker.ActiveAnimId);
        Assert.True(sound.isPlaying);
        Host.Run(1.3f);
        Assert.False(sound.isPlaying);
        Host.Run(0.3f);
        Assert.True(sound.isPlaying);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EntityIsHurtHealedKickedAndDies()
    {
        EntityController entity = null, plain = null;
        Scenes.Load(() =>
        {
            entity = Entity(V(0, 0, 0), "Untagged", Anim(AnimId.Idle), Anim(AnimId.Death, 6));
            Body(entity).drag = 10f;
            plain = Entity(V(5, 0, 0), "Untagged", Anim(AnimId.Idle));
        });
        Host.Step();
        // Health starts at 10, so 4 damage leaves 6. The damage also adds a red FlashEffect, which
        // is gone again within 0.6 s.
        entity.TakeDamage(4f, null);
        Assert.Equal(Color.red, entity.GetComponent<FlashEffect>().TargetColor);
        Host.Run(0.6f);
        Assert.Null(entity.GetComponent<FlashEffect>());
        // Healing gives 6 + 2 = 8; then 8 + 5 is capped at 10.
        entity.ReceiveHealing(2f);
        Assert.Equal(8f, entity.Health);
        entity.ReceiveHealing(5f);
        Assert.Equal(10f, entity.Health);
        // With drag 10 the kick's velocity dies quickly, and within 1 s the state is back to Base.
        entity.ReceiveKick(V(0, 0, 5));
        Assert.Equal(EntityStateId.Kicked, entity.CurrentStateId);
        Host.Run(1f);
        Assert.Equal(EntityStateId.Base, entity.CurrentStateId);
        // Sleep is checked only after 1 s, but clearing it must return to Base at once.
        entity.SetSleeping(true);
        Host.Run(1f);
        Assert.Equal(EntityStateId.Sleep, entity.CurrentStateId);
        entity.SetSleeping(false);
        Assert.Equal(EntityStateId.Base, entity.CurrentStateId);
        // Ten damage at full health reaches 0 and plays Death. Healing a dead entity leaves it at
        // 0, and the object is destroyed within 0.6 s, while its 6-frame death animation has had
        // time to run.
        entity.TakeDamage(10f, null);
        Assert.Equal(AnimId.Death, entity.ActiveAnimId);
        entity.ReceiveHealing(5f);
        Assert.Equal(0f, entity.Health);
        Host.Run(0.6f);
        Assert.False(entity);
        // Without a Death animation, this entity is gone after a single step.
        plain.TakeDamage(20f, null);
        Host.Step();
        Assert.False(plain);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void KickedEntityOnTheFloorSlowsByFrictionBackToBase()
    {
        EntityController entity = null;
        Scenes.Load(() =>
        {
            // The floor's top is at y 0, where the entity's box rests because its centre is raised
            // 0.5. With gravity on, each step sinks the body a little and the push-out lifts it,
            // marking it grounded. Friction 0.6 × 9.81 ≈ 5.89 per s² then slows the kick of 6 per
            // second: it stops after about 1.02 s, having covered 6² / (2 × 5.89) ≈ 3.06, inside
            // the 2.5–3.5 range.
            Block(V(0, -0.5f, 0), V(40, 1, 40));
            entity = Entity(V(0, 0, 0), "Untagged", Anim(AnimId.Idle));
            Body(entity).useGravity = true;
        });
        Host.Step();
        entity.ReceiveKick(V(6, 0, 0));
        Host.Run(2f);
        Assert.Equal(EntityStateId.Base, entity.CurrentStateId);
        Assert.InRange(entity.transform.position.x, 2.5f, 3.5f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AiRunsTheLastApplicable()
    {
        Probe first = null, last = null;
        Scenes.Load(() =>
        {
            var ai = Ai(V(0, 0, 0));
            first = Add<Probe>(ai);
            last = Add<Probe>(ai);
            first.Label = "a";
            last.Label = "b";
        });
        Probe.Log.Clear();
        Host.Step();
        last.enabled = false;
        Host.Step();
        last.enabled = true;
        last.Applicable = false;
        Host.Step();
        last.Applicable = true;
        Host.Step();
        // On step 1, b, the later probe, enters. Disabling b gives "b out" and then "a in".
        // Re-enabling b while it is inapplicable changes nothing. Once b is applicable again, as
        // the last applicable probe it replaces a.
        Assert.Equal(new[] { "b in", "b out", "a in", "a out", "b in" }, Probe.Log);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AttackerChasesAndHitsPerDelay()
    {
        AiController attacker = null;
        EntityController npc = null, friend = null;
        Scenes.Load(() =>
        {
            attacker = Ai(V(0, 0, 0), Anim(AnimId.Idle), Anim(AnimId.Attack, 6, 0.25f, 2f));
            var attack = Add<AttackBehavior>(attacker);
            attack.ViewCollider = View(attacker, 8f);
            attack.TargetTagList = new[] { Const.Tag.PlayerFriend, Const.Tag.NPC };
            attack.AttackDelay = 1f;
            npc = Entity(V(-3, 0, 0), Const.Tag.NPC);
            friend = Entity(V(0, 0, 6), Const.Tag.PlayerFriend);
        });
        // The attacker closes on the friend from 6 units to between 1 and 2 within about 1 s.
        Host.Run(1.05f);
        Assert.InRange(friend.transform.position.z - attacker.transform.position.z, 1f, 2f);
        float start = friend.Health;
        // With AttackDelay 1, two hits of the animation's 2 damage land in 2 s, so the friend
        // loses 4. The NPC, 3 units away, tagged and inside the 8-unit view, is never hit.
        Host.Run(2f);
        Assert.Equal(start - 4f, friend.Health);
        Assert.Equal(10f, npc.Health);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WanderFloatTrackPlayerPlayerFly()
    {
        AiController over = null, tracker = null, flyer = null;
        Scenes.Load(() =>
        {
            Scenes.Play(10f, info => info.SceneTrack = Scenes.Track("Quiet", 10f, 0.1f));
            Block(V(0, -1, 0), V(20, 1, 20));
            over = Ai(V(0, 0, 5));
            Add<WanderFloatBehavior>(over).WanderDistance = 4f;
            tracker = Ai(V(30, 0, 0));
            Add<TrackPlayerBehavior>(tracker).RadiusAroundPlayer = 5f;
            flyer = Ai(V(10, 2, 0));
            flyer.Flying = true;
            Add<PlayerFlyBehavior>(flyer).AutoFlyTime = 1f;
        });
        Host.SetAxis("Cam Horiz", 1f);
        Host.Step();
        Near(V(1, 1, 0).normalized, flyer.EntityMoveDirection);
        Host.Run(1f);
        // Starting at y 2 and flying with the axis held, the flyer must be about 5 high after 1 s.
        Assert.InRange(flyer.transform.position.y, 4.7f, 5.3f);
        Host.SetAxis("Cam Horiz", 0f);
        Host.Run(0.5f);
        Assert.Equal(Vector3.zero, flyer.EntityMoveDirection);
        Host.Run(0.6f);
        Near(Vector3.left, flyer.EntityMoveDirection, 0.1f);
        // The tracker, 30 units from the player, moves with a direction of length 0.4 to one
        // decimal, not a unit vector.
        Assert.Equal(0.4f, tracker.EntityMoveDirection.magnitude, 1);
        Host.Run(1f);
        Assert.True(Vector3.Distance(V(0, 0, 5), over.transform.position) > 0.5f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AttackColliderAndDroppedTargets()
    {
        AiController attacker = null;
        AttackBehavior attack = null;
        EntityController near = null, bystander = null, avenger = null;
        Scenes.Load(() =>
        {
            var anim = Anim(AnimId.Attack, 6, 0.25f, 3f);
            anim.Collider = Host.Prefab("Hit", typeof(SphereCollider)).GetComponent<SphereCollider>();
            anim.Collider.center = V(0, 0, 1.5f);
            anim.Collider.radius = 1f;
            attacker = Ai(V(0, 0, 0), Anim(AnimId.Idle), anim);
            attack = Add<AttackBehavior>(attacker);
            attack.ViewCollider = View(attacker, 3f);
            attack.TargetTagList = new[] { Const.Tag.NPC };
            near = Entity(V(0, 0, 2), Const.Tag.NPC, Anim(AnimId.Death, 60));
            bystander = Entity(V(1.2f, 0, 2));
            Block(V(-0.8f, 0.5f, 1.2f), V(0.2f, 0.2f, 0.2f)).tag = Const.Tag.NPC;
            avenger = Entity(V(0, 0, -8));
        });
        // The hit sphere has radius 1 and is centred 1.5 along z, so in this stub it is a cube 2
        // units wide. Near, tagged NPC, takes the animation's 3 damage, going from 10 to 7. The
        // bystander beside it at x 1.2 is untagged and stays at 10. The NPC-tagged block has no
        // health and must be passed over without an exception.
        Host.Run(0.6f);
        Assert.Equal(7f, near.Health);
        Assert.Equal(10f, bystander.Health);
        // Moved 20 away, outside the 3-unit view, near stops being a target. Back at 2 it is a
        // target again, and once dead it is dropped.
        near.transform.position = V(0, 0, 20);
        Host.Step();
        Assert.False(attack.IsApplicable());
        near.transform.position = V(0, 0, 2);
        Host.Step();
        Assert.True(attack.IsApplicable());
        near.TakeDamage(10f, null);
        Host.Step();
        Assert.False(attack.IsApplicable());
        // Damage credited to the avenger at z −8 turns the attacker toward it, giving a move
        // direction of (0,0,−1).
        attacker.TakeDamage(1f, avenger.gameObject);
        Host.Run(0.05f);
        Near(Vector3.back, attacker.EntityMoveDirection);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void HealerHealsUpToMax()
    {
        AiController healer = null;
        EntityController npc = null, friend = null;
        Scenes.Load(() =>
        {
            healer = Ai(V(0, 0, 0), Anim(AnimId.Idle), Anim(AnimId.Heal, 6, 0.25f, 3f));
            var heal = Add<HealBehavior>(healer);
            heal.ViewCollider = View(healer, 8f);
            heal.TargetTagList = new[] { Const.Tag.PlayerFriend, Const.Tag.NPC };
            heal.HealDelay = 1f;
            heal.HealDistance = 2f;
            npc = Entity(V(-3, 0, 0), Const.Tag.NPC);
            friend = Entity(V(0, 0, 6), Const.Tag.PlayerFriend);
        });
        npc.TakeDamage(5f, null);
        friend.TakeDamage(5f, null);
        // Both targets start at 5. The friend is healed first: one heal of 3 gives 8 by 1.55 s,
        // and a second 1 s later gives 11, capped at 10. Only then does the NPC climb from 5 to 10
        // within 2 s (5 → 8 → 10).
        Host.Run(1.55f);
        Assert.InRange(friend.transform.position.z - healer.transform.position.z, 1.5f, 2f);
        Assert.Equal(8f, friend.Health);
        Assert.Equal(5f, npc.Health);
        Host.Run(1f);
        Assert.Equal(10f, friend.Health);
        Host.Run(2f);
        Assert.Equal(10f, npc.Health);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void FlockersJoinKeepApartAndLeave()
    {
        PlayerController player = null;
        AiController a = null, b = null, far = null;
        Scenes.Load(() =>
        {
            player = Scenes.Player(V(0, 0, 0));
            a = Ai(V(10, 0, 0));
            b = Ai(V(10, 0, 1));
            far = Ai(V(-30, 0, 0));
            Add<FlockBehavior>(a).CohesionFactor = Add<FlockBehavior>(b).CohesionFactor = 0f;
            Add<FlockBehavior>(far);
        });
        // With cohesion 0, a and b, 1 apart along z, only push apart, so a at z 0 moves straight
        // back, away from b. Far, 30 units out on −x, heads toward the player at the origin, along
        // +x. FlockList keeps the joining order, and disabling a FlockBehavior takes its object
        // out of the list.
        Host.Step();
        Assert.Equal(new[] { a.gameObject, b.gameObject, far.gameObject }, player.FlockList);
        Near(Vector3.back, a.EntityMoveDirection);
        Assert.True(Vector3.Dot(far.EntityMoveDirection, Vector3.right) > 0.98f);
        a.GetComponent<FlockBehavior>().enabled = false;
        Host.Step();
        Assert.Equal(new[] { b.gameObject, far.gameObject }, player.FlockList);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void FormUpStopsAtItsSlot()
    {
        AiController ai = null;
        Scenes.Load(() =>
        {
            Scenes.Player(V(0, 0, 0));
            ai = Ai(V(6, 0, 6));
            Add<FormUpBehavior>(ai);
        });
        // Starting at (6,0,6), the AI must settle about 3 from the player at the origin, on the
        // side where x ≤ 0 and z ≤ 0 (with 0.3 slack), and then stop.
        Host.Run(4f);
        Vector3 slot = ai.transform.position;
        Assert.InRange(slot.magnitude, 2.7f, 3.3f);
        Assert.True(slot.x <= 0.3f && slot.z <= 0.3f);
        Assert.Equal(Vector3.zero, ai.EntityMoveDirection);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WanderPathAndWanderFlyBand()
    {
        TileMap map = null;
        AiController ai = null, fly = null;
        Scenes.Load(() =>
        {
            Scenes.Play();
            // Rock forms a wall at x 5 for z 0 to 8, leaving z 9 open, so a path that crosses x 5
            // has to go through that gap.
            map = World(10, (x, z) => x == 5 && z < 9).GroundTileMap;
            fly = Ai(V(5, 12, 5));
            fly.Flying = true;
            // The flyer starts at y 12, above its 2–6 band, and must be back inside it (1.5–6.5
            // allowed) by the end of the run.
            fly.transform.parent = map.transform.parent;
            Add<WanderFlyBehavior>(fly).YRange = new RangeAttribute(2f, 6f);
            ai = Ai(V(2, 0, 2));
            var wander = Add<WanderBehavior>(ai);
            // A 100 s wander delay keeps the AI on its first target during the run, so it must
            // stop at the first path's end.
            wander.WanderDelayMin = wander.WanderDelayMax = 100f;
            Add<Pathfinding>(ai);
        });
        var path = ai.GetComponent<Pathfinding>().Path;
        RunUntil(() => path.Count > 0);
        Vector3 end = path.Last();
        // The tile under each waypoint, looked up by its x and z, must not be the Obst-tagged rock
        // prefab.
        Assert.All(path, p => Assert.NotEqual(Const.Tag.Obst, map.TileSettingsList[map.TileList[map.GetIndex(p.x, p.z)].PrefabIdx].Prefab.tag));
        Host.Run(6f);
        Near(end, ai.transform.position, 0.15f);
        Assert.InRange(fly.transform.position.y, 1.5f, 6.5f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void LockOnChasesThenLetsGo()
    {
        AiController ai = null;
        LockOnPlayerBehavior lockOn = null;
        LightFlashToBeatEffect flash = null;
        Scenes.Load(() =>
        {
            Scenes.Play();
            ai = Ai(V(6, 0, 0));
            ai.MoveSpeed = 0.5f;
            Add<BaseBehavior>(ai);
            lockOn = Add<LockOnPlayerBehavior>(ai);
            lockOn.LockOnTime = 1f;
            lockOn.PostLockOnTime = 2f;
            flash = new GameObject("Glow", typeof(Light)).AddComponent<LightFlashToBeatEffect>();
            flash.transform.parent = ai.transform;
        });
        var player = Object.FindObjectOfType<PlayerController>().transform;
        Host.Run(0.2f);
        Assert.False(lockOn.InBehavior || flash.Active);
        // Moving the player to (3,0,0), 3 units from the AI, starts the lock-on and the child
        // light's flash. Moving the player 26 away does not end it at once: the move is zeroed
        // while InBehavior still holds, and both are over about 2.1 s after the player first came
        // near.
        player.position = V(3, 0, 0);
        Host.Run(0.5f);
        Assert.True(lockOn.InBehavior && flash.Active);
        Assert.True(Vector3.Dot(ai.EntityMoveDirection, Vector3.left) > 1f);
        player.position = V(-20, 0, 0);
        Host.Run(0.6f);
        Assert.True(lockOn.InBehavior);
        Assert.Equal(Vector3.zero, ai.EntityMoveDirection);
        Host.Run(1f);
        Assert.False(lockOn.InBehavior || flash.Active);
        Assert.Empty(Host.Exceptions);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RollerSpinsUpThenRolls(bool withSpinSound)
    {
        AiController roller = null;
        Transform spinner = null;
        Scenes.Load(() =>
        {
            Scenes.Play();
            World(8, (x, z) => false);
            roller = Ai(V(3, 0, 0));
            // With its Rigidbody destroyed, the physics step no longer moves the roller, so only
            // its behaviour changes its transform.
            Object.DestroyImmediate(Body(roller));
            Add<Pathfinding>(roller);
            var roll = Add<RollToBeatBehavior>(roller);
            roll.TargetPosition = V(7, 0, 0);
            roll.SpinningGameObject = new GameObject("Spinner");
            roll.SpinSound = withSpinSound ? Scenes.Track("Spin", 0.5f) : null;
            spinner = roll.SpinningGameObject.transform;
            spinner.parent = roller.transform;
        });
        var music = Singleton<MusicManager>.Instance;
        // The spinner turns first and is back at identity on the next beat. By the beat after
        // that, the roller has rolled one tile from x 3 to x 4, ending with its up axis along +x.
        // The Theory runs this with and without a spin sound.
        RunUntil(() => spinner.localRotation != Quaternion.identity);
        int beat = music.BeatCount;
        RunUntil(() => music.BeatCount > beat);
        Assert.Equal(Quaternion.identity, spinner.localRotation);
        RunUntil(() => music.BeatCount > beat + 1);
        Near(V(4, 0, 0), roller.transform.position);
        Near(Vector3.right, roller.transform.up);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SurvivorCarriesAFreeProp()
    {
        SurvivorController survivor = null;
        CarryableObject free = null;
        Scenes.Load(() =>
        {
            Scenes.Play();
            // Rock at tile (2,6) holds one prop. The survivor must pass it over and carry the free
            // one from (7,6), held 0.3 up and one unit ahead of itself.
            World(10, (x, z) => x == 2 && z == 6);
            Prop(V(2, 0, 6));
            free = Prop(V(7, 0, 6));
            survivor = Creature<SurvivorController>(V(2, 0, 2));
            survivor.ViewCollider = View(survivor, 10f);
            Add<BaseBehavior>(survivor);
            Add<SurvivorPickupBehavior>(survivor).SearchTime = 0.2f;
            Add<Pathfinding>(survivor);
        });
        Host.Run(4f);
        Assert.Same(free, survivor.CarriedObject);
        Transform t = survivor.transform;
        Near(t.position + Vector3.up * 0.3f + t.forward, free.transform.position);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void DronePicksUpAndDelivers()
    {
        DroneController drone = null;
        CarryableObject prop = null;
        List<GameObject> available = null;
        Scenes.Load(() =>
        {
            Scenes.Play();
            var pit = new PhysicMaterial("Pit");
            prop = Prop(V(7, 0, 7));
            available = Object.FindObjectOfType<GameManager>().AvailableDronePickups;
            available.Add(prop.gameObject);
            drone = Creature<DroneController>(V(2, 0, 2));
            drone.Flying = true;
            // Every column but x 4 is rock with the pit material, so x 4 is the only valid
            // delivery ground.
            drone.transform.parent = World(10, (x, z) => x != 4, pit).transform;
            Add<DronePickupBehavior>(drone).SearchTime = 0.2f;
            Add<DroneDeliveryBehavior>(drone).InvalidDeliveryGroundMaterial = pit;
        });
        // Claiming the prop takes it off AvailableDronePickups. The drone searches about 5 high
        // and carries the prop one unit below itself. It drops the prop at about x 4 from about 3
        // high, after which the prop is listed as available again.
        Host.Run(1.5f);
        Assert.Empty(available);
        Assert.InRange(drone.transform.position.y, 4.8f, 5.3f);
        RunUntil(() => drone.CarriedObject != null);
        Host.Step();
        Near(drone.transform.position + Vector3.down, prop.transform.position);
        RunUntil(() => drone.CarriedObject == null);
        Assert.Equal(4f, prop.transform.position.x, 1);
        Assert.InRange(drone.transform.position.y, 2.7f, 3.2f);
        Assert.Equal(new[] { prop.gameObject }, available);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void PhysicsAndDroneKickResponders()
    {
        PhysicsObjectKickResponder crate = null;
        DroneActivateKickResponder kicked = null, timed = null;
        Scenes.Load(() =>
        {
            Scenes.Play(10f, info => info.PlaySceneTrackOnStart = false);
            crate = Add<PhysicsObjectKickResponder>(Prop(V(5, 0, 0)));
            kicked = new GameObject("Kicked").AddComponent<DroneActivateKickResponder>();
            timed = new GameObject("Timed").AddComponent<DroneActivateKickResponder>();
            kicked.transform.position = V(3, 0, 3);
            kicked.DronePrefab = timed.DronePrefab = Host.Prefab("Drone", typeof(BoxCollider));
            timed.TimeLimit = 2f;
        });
        Host.Run(1.5f);
        int kicks = 0;
        crate.OnKick = () => kicks++;
        // A kick of (0,0,10) lifts the crate by 0.5 and gives it 10 up, 10 across and some spin,
        // and OnKick runs once.
        crate.Kick(V(0, 0, 10));
        var body = Body(crate);
        Assert.True(crate.Kicked && kicks == 1);
        Near(V(5, 0.5f, 0), crate.transform.position);
        Assert.Equal(10f, body.velocity.y, 3);
        Assert.Equal(10f, V(body.velocity.x, 0, body.velocity.z).magnitude, 3);
        Assert.NotEqual(Vector3.zero, body.angularVelocity);
        var music = Singleton<MusicManager>.Instance;
        // The scene track does not start with the scene; kicking the drone responder is what
        // starts it.
        Assert.False(music.SceneTrackIsPlaying());
        kicked.Kick(Vector3.forward);
        Assert.True(music.SceneTrackIsPlaying());
        // After one step, the kicked responder is gone and a Drone(Clone) stands at its place. The
        // timed responder, with a 2 s limit, is gone about 2.1 s after loading and has spawned the
        // second clone.
        Host.Step();
        Assert.False(kicked);
        Near(V(3, 0, 3), GameObject.Find("Drone(Clone)").transform.position);
        Host.Run(0.6f);
        Assert.False(timed);
        Assert.Equal(2, Object.FindObjectsOfType<BoxCollider>().Count(c => c.name == "Drone(Clone)"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void BulletHitsFirstTargetOrExpires()
    {
        var bullets = new List<Bullet>();
        EntityController first = null, second = null;
        Scenes.Load(() =>
        {
            Entity(V(0, 0, 2));
            first = Entity(V(0, 0, 4), Const.Tag.NPC);
            second = Entity(V(0, 0, 6), Const.Tag.NPC);
            foreach (float x in new[] { 0f, 10f })
            {
                var bullet = Box(V(x, 0, 0)).AddComponent<Bullet>();
                bullet.GetComponent<Collider>().isTrigger = true;
                Body(bullet).velocity = V(0, 0, 10);
                bullet.TargetTagList = new[] { Const.Tag.NPC };
                bullet.Shooter = second.gameObject;
                bullet.Lifetime = 1f;
                bullets.Add(bullet);
            }
        });
        // Bullet 0 flies from z 0 at 10 per second. The untagged entity at z 2 does not stop it,
        // and the NPC at z 4 takes 2 damage (10 → 8), credited to the shooter. The bullet is gone
        // before it reaches second at z 6. Bullet 1, at x 10, touches nothing and lasts its 1 s
        // lifetime: it is alive at 0.5 s and gone by 1.1 s.
        Host.Run(0.5f);
        Assert.False(bullets[0]);
        Assert.Equal(8f, first.Health);
        Assert.Same(second.gameObject, first.LastAttacker);
        Assert.Equal(10f, second.Health);
        Assert.True(bullets[1]);
        Host.Run(0.6f);
        Assert.False(bullets[1]);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void GlobInUseWhileAttacking()
    {
        AttackingGlobWeapon glob = null;
        EntityController target = null;
        Scenes.Load(() =>
        {
            glob = Creature<AttackingGlobWeapon>(V(0, 0, 0), new[] { Anim(AnimId.Idle), Anim(AnimId.Attack, 6, 0.25f, 1f) });
            target = Entity(V(0, 0, 2));
        });
        Host.Step();
        // InUse holds while the attack runs and is false again within 0.6 s.
        glob.Attack(target.gameObject, new[] { "Untagged" });
        Assert.True(glob.InUse());
        Host.Run(0.6f);
        Assert.False(glob.InUse());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void PlayerMovesInteractsAndWades()
    {
        PlayerController player = null;
        EntityController kickable = null;
        CarryableObject prop = null;
        Scenes.Load(() =>
        {
            // With the camera yawed 90°, "Vertical" pushes along +x, giving a velocity of (5,0,0).
            Scenes.Play(10f, info => Camera.main.transform.rotation = Quaternion.Euler(30f, 90f, 0f));
            player = Object.FindObjectOfType<PlayerController>();
            kickable = Entity(V(1.2f, 0, 0), "Untagged", Anim(AnimId.Idle), Anim(AnimId.Death));
            Add<EntityKickResponder>(kickable);
            prop = Prop(V(0, 0, -1.6f));
            var water = Block(V(5, 0, 0), V(2, 2, 4));
            water.isTrigger = true;
            Add<WaterComponent>(water);
        });
        Host.SetAxis("Vertical", 1f);
        Host.Step();
        Near(V(5, 0, 0), Body(player).velocity);
        Host.SetAxis("Vertical", 0f);
        // Interact kicks the entity 1.2 ahead along +x at over 9 per second. Once that entity is
        // moved aside and killed, it is no longer the choice: the next Interact picks up the prop
        // at z −1.6, and the one after drops it.
        Host.PressButton(Const.Input.Interact);
        Host.Step();
        Assert.True(Vector3.Dot(Body(kickable).velocity, Vector3.right) > 9f);
        kickable.transform.position = V(0, 0, 1.2f);
        kickable.TakeDamage(20f, null);
        Host.PressButton(Const.Input.Interact);
        Host.Step();
        Assert.Same(prop, player.CarriedObject);
        Host.PressButton(Const.Input.Interact);
        Host.Step();
        Assert.Null(player.CarriedObject);
        // Walking along +x, the player enters the trigger water box (x 4 to 6) between 0.5 s and 1
        // s. MoveSpeed there is halved from 5 to 2.5, and it is back to 5 after the player leaves.
        Host.SetAxis("Vertical", 1f);
        Host.Run(0.5f);
        Assert.Equal(5f, player.MoveSpeed);
        Host.Run(0.5f);
        Assert.Equal(2.5f, player.MoveSpeed);
        Host.Run(2f);
        Assert.Equal(5f, player.MoveSpeed);
        Assert.Empty(Host.Exceptions);
    }

    private static int _folders;

    private static void RunUntil(System.Func<bool> done)
    {
        // RunUntil stops after 1200 steps even when the condition never holds; the checks that
        // follow then fail instead of the test hanging.
        for (int i = 0; i < 1200 && !done(); i++)
        {
            Host.Step();
        }
    }

    private static Vector3 V(float x, float y, float z)
    {
        return new Vector3(x, y, z);
    }

    private static Rigidbody Body(Component of)
    {
        return of.GetComponent<Rigidbody>();
    }

    private static T Add<T>(Component to) where T : Component
    {
        return to.gameObject.AddComponent<T>();
    }

    private static VoxelAnimInfo Anim(AnimId id, int frames = 2, float actionTime = 0f, float damage = 0f)
    {
        // _folders is static and never reset, so each call gets a fresh folder (Anim1, Anim2 and
        // so on) even across tests. The frames are MeshRenderer prefabs named Frame0, Frame1 and
        // so on under it.
        string folder = "Anim" + (++_folders);
        for (int i = 0; i < frames; i++)
        {
            Host.AddResource(folder + "/Frame" + i, Host.Prefab("Frame", typeof(MeshRenderer)));
        }
        return new VoxelAnimInfo { AnimId = id, AnimFolder = folder, ActionTime = actionTime, Damage = damage };
    }

    private static EntityController Entity(Vector3 position, string tag = "Untagged", params VoxelAnimInfo[] anims)
    {
        return Creature<EntityController>(position, anims, tag);
    }

    private static AiController Ai(Vector3 position, params VoxelAnimInfo[] anims)
    {
        return Creature<AiController>(position, anims);
    }

    private static BoxCollider Block(Vector3 position, Vector3 size)
    {
        var block = new GameObject("Block").AddComponent<BoxCollider>();
        block.transform.position = position;
        block.size = size;
        return block;
    }

    private static GameObject Box(Vector3 position)
    {
        var go = new GameObject("Box", typeof(BoxCollider), typeof(Rigidbody));
        go.transform.position = position;
        // Raising the centre by 0.5 puts the unit box's bottom at the transform's y, so an object
        // at y 0 rests on a floor whose top is at 0. Gravity stays off unless a test turns it on.
        go.GetComponent<BoxCollider>().center = V(0, 0.5f, 0);
        go.GetComponent<Rigidbody>().useGravity = false;
        return go;
    }

    private static T Creature<T>(Vector3 position, VoxelAnimInfo[] anims = null, string tag = "Untagged") where T : EntityController
    {
        var creature = Box(position).AddComponent<T>();
        creature.tag = tag;
        creature.VoxelAnimInfo = anims ?? new VoxelAnimInfo[0];
        // This finds the Box's BoxCollider, because View adds its sphere only later.
        creature.BodyCollider = creature.GetComponent<Collider>();
        return creature;
    }

    private static CarryableObject Prop(Vector3 position)
    {
        var prop = Box(position);
        // Props start on the Prop layer; carrying moves them to Offscreen and dropping moves them
        // back, as the first test checks.
        prop.layer = Const.Layer.Prop;
        return prop.AddComponent<CarryableObject>();
    }

    private static SphereCollider View(Component creature, float radius)
    {
        var view = Add<SphereCollider>(creature);
        // As a trigger it reports contacts without being pushed out. In this stub the sphere is a
        // cube of side 2 × radius.
        view.isTrigger = true;
        view.radius = radius;
        return view;
    }

    /// <summary>GameManager's room: tiles 0..size-1 (rock: Obst), and a Pathfinder.</summary>
    private static Room World(int size, System.Func<int, int, bool> rock, PhysicMaterial rockMaterial = null)
    {
        var floor = Host.Prefab("Floor", typeof(BoxCollider)).transform;
        var stone = Host.Prefab("Rock", typeof(BoxCollider)).transform;
        stone.tag = Const.Tag.Obst;
        stone.GetComponent<Collider>().sharedMaterial = rockMaterial;
        var room = new GameObject("Room").AddComponent<Room>();
        room.GroundTileMap = new GameObject("Ground").AddComponent<TileMap>();
        room.GroundTileMap.transform.parent = room.transform;
        for (int i = 0; i < size * size; i++)
        {
            // Tile i goes to x = i % size and z = i / size; with size 10, i = 57 is (7,5).
            room.GroundTileMap.SetTile(i % size, i / size, rock(i % size, i / size) ? stone : floor, 0, false);
        }
        Object.FindObjectOfType<GameManager>().SceneRoom = room;
        new GameObject("Pathfinder").AddComponent<Pathfinder>();
        return room;
    }

    private class Probe : AiBehavior
    {
        public bool Applicable = true;
        /// <summary>
        /// Log is static and shared, so a test must clear it before use, as AiRunsTheLastApplicable
        /// does.
        /// </summary>
        public static readonly List<string> Log = new List<string>();
        public string Label;

        public override bool IsApplicable()
        {
            return Applicable;
        }

        public override void EnterBehavior()
        {
            base.EnterBehavior();
            Log.Add(Label + " in");
        }

        public override void ExitBehavior()
        {
            base.ExitBehavior();
            Log.Add(Label + " out");
        }
    }

    private static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        // The default tolerance is a distance of 1e-3, and the failure message shows both vectors.
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, expected + " vs " + actual);
    }
}
