-- AI script "party": party members that the player is not steering. They keep their place;
-- the party code moves them along with the player.

function update(me, ai)
	ai:wait(1)
end

function onSignal(me, ai, signal, value)
end
