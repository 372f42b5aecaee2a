USING "game.sch"

/* The main loop of the example:
   it updates every player once a frame. */
PROC UPDATE_PLAYER(PLAYER_DATA &player, INT frame)
    IF player.health > 0
        player.speed = 1.5
    ELSE
        player.health = 100
    ENDIF
    WAIT(frame)
ENDPROC

SCRIPT
    PLAYER_DATA players[MAX_PLAYERS]
    INT i
    WHILE TRUE
        FOR i = 0 TO MAX_PLAYERS - 1
            UPDATE_PLAYER(players[i], GET_GAME_TIMER())
        ENDFOR
    ENDWHILE
ENDSCRIPT
