-- idle: the plain AI script of an actor left to itself.
-- The actor keeps near the place it started, wanders a little and looks about. A hostile actor
-- that notices an enemy takes it as its AI target; the game then walks it over and starts the
-- fight (AIManager.trackingAI). In combat the AIManager plays its turns.
--   update(me, ai)                   runs when ai says it is time (each turn outside combat)
--   onSignal(me, ai, signal, value)  runs when the game sends the actor a signal

function update(me, ai)
  if me.incapacitated or me.controllable then return end
  -- Already after someone, or sailing its own route.
  if me.aiTarget ~= "" then return end

  if me:isHostile() and me.detectAoE ~= "" and zone:seekNearestEnemyActorUsingAoE(me.ID, true, -1) then
    return
  end

  me:moveRandom(0.25, true, 4)
  -- A look about now and then, not every frame.
  ai:wait(1)
  if math.random() < 0.1 then
    me:faceRandom()
  end
end

function onSignal(me, ai, signal, value)
  if signal == "aggro" then
    -- Just turned hostile: think again at once.
    ai:wait(0)
  elseif signal == "attractAttention" then
    if ai.allowChangingFromBaseScript and me:isHostile() then
      ai:wait(0)
    end
  elseif signal == "allyKilled" then
    me.bravery = me.bravery * 0.9
  elseif signal == "combatEnd" then
    me.aiTarget = ""
    ai:wait(-1)
  end
end
