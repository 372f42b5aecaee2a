USING "game.sch"

// Keeps a player idle.
FUNC PLAYER_STATE IDLE(PLAYER_DATA &player)
    player.speed = 0.0
    RETURN STATE_IDLE
ENDFUNC

SCRIPT
    PLAYER_DATA player
    PLAYER_STATE state = IDLE(player)
ENDSCRIPT
