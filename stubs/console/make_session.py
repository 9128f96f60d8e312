# Stand-in for the game console's session data: writes session.jsonl, one sample game for console.py.
# Usage: python3 stubs/console/make_session.py [output.jsonl]   (default: session.jsonl beside this file)
# The baseline holds the fixed names of src/TelneTro/TelneTroVariableNameFilter.AllowedNames.cs plus the challenge
# and burn-card names from src/StreamingAssets/{Challenges,UniverseJsonData}; the app accepts it only at 2005.
import glob, json, os, random, re, sys

HERE = os.path.dirname(os.path.abspath(__file__))
SRC = os.path.join(HERE, '..', '..', 'src')
EXPECTED = 2005


def fixed_names():
    """Runs the allow-list constructor: string arrays, foreach/for loops and Add(a + b ...) calls."""
    text = open(os.path.join(SRC, 'TelneTro', 'TelneTroVariableNameFilter.AllowedNames.cs')).read()
    text = re.sub(r'//[^\n]*', '', text)
    body = text[text.index('{', text.index('public TelneTroVariableNameFilter()')):]
    toks = re.findall(r'"(?:[^"\\]|\\.)*"|\w+|\+\+|\S', body)
    names, env, pos = {}, {}, [0]

    def take(expect=None):
        t = toks[pos[0]]
        pos[0] += 1
        if expect is not None and t != expect:
            raise ValueError('expected %s, got %s' % (expect, t))
        return t

    def value(t):
        return json.loads(t) if t.startswith('"') else str(env[t])

    def statement(run):
        t = take()
        if t == '{':
            while toks[pos[0]] != '}':
                statement(run)
            take('}')
        elif t == 'string' and toks[pos[0]] == '[':
            take('['), take(']')
            var = take()
            take('='), take('{')
            items = []
            while toks[pos[0]] != '}':
                items.append(json.loads(take()))
                if toks[pos[0]] == ',':
                    take()
            take('}'), take(';')
            env[var] = items
        elif t in ('foreach', 'for'):
            take('(')
            if t == 'foreach':
                take('string')
                var = take()
                take('in')
                seq = env[take()]
            else:
                take('int')
                var = take()
                take('=')
                lo = int(take())
                take(';'), take(var), take('<')
                seq = range(lo, int(take()))
                take(';'), take(var), take('++')
            take(')')
            start = pos[0]
            for v in (seq if run and seq else [None]):
                env[var] = v
                pos[0] = start
                statement(run and bool(seq))
        elif t == 'm_allowedVariableNames' and toks[pos[0]] == '.':
            take('.'), take('Add'), take('(')
            parts = [take()]
            while toks[pos[0]] == '+':
                take()
                parts.append(take())
            take(')'), take(';')
            if run:
                names[''.join(value(p) for p in parts)] = None
        else:
            while take() != ';':
                pass

    statement(True)
    return list(names)


def load_json(folder, name):
    paths = glob.glob(os.path.join(SRC, 'StreamingAssets', folder, name + '.*'))
    return json.load(open(paths[0])) if paths else None


def challenge_leaves(nodes):
    for n in nodes or []:
        if isinstance(n.get('children'), list):
            for leaf in challenge_leaves(n['children']):
                yield leaf
        else:
            yield n


# Ids of the sample players: GameData index -> name, team (0 IMC, 1 Militia), level.
PLAYERS = {3: ('PilotOne', 0, 6), 1: ('Fenwick', 0, 11), 5: ('Marlow', 0, 4), 7: ('Quill', 0, 8),
           2: ('Rook', 1, 9), 4: ('Vesper', 1, 14), 6: ('Tannery', 1, 3), 8: ('Holloway', 1, 7)}
ME = 3
# xp_match[i] earned this match, by EOGStats.XP_TYPE index (kills, assists, victory, challenges, hardpoints...).
XP_EARNED = {0: 600, 1: 250, 3: 300, 11: 100, 20: 250, 21: 100, 25: 500, 26: 300, 30: 100, 36: 100}
PREVIOUS_XP = 10500


def baseline_values(fixed, challenges, cards):
    rnd = random.Random(2005)
    vals = {}
    for name in fixed:
        if name.startswith(('timestats.', 'distancestats.')):
            v = '%.2f' % rnd.uniform(0.5, 30)
        elif name.startswith(('killstats.', 'miscstats.', 'deathstats.')):
            v = str(rnd.randint(0, 400))
        elif name.startswith('mapstats['):
            v = str(rnd.randint(1, 20)) if ('mp_relic' in name or 'mp_nexus' in name) and name[-4:] in ('[cp]', 'tdm]') else '0'
        elif name.startswith('weaponstats['):
            v = '%.2f' % rnd.uniform(0, 5) if 'hours' in name else str(rnd.randint(0, 9000))
        elif name.startswith('weaponkillstats['):
            v = '0' if 'titans[null]' in name else str(rnd.randint(0, 150))
        elif name.startswith(('kdratio', 'kdratiopvp')):
            v = '%.2f' % rnd.uniform(0.4, 2.5)
        elif name.startswith('campaignmapfinished'):
            v = 'true' if 'imc' in name else 'false'
        elif name.startswith('xp_match['):
            v = str(XP_EARNED.get(int(name[9:-1]), 0))
        elif name.startswith('xp_match_count['):
            v = str(XP_EARNED.get(int(name[15:-1]), 0) // 50)
        else:
            v = '0'
        vals[name] = v
    # The scoreboard of the match just played: capture the point on mp_relic (map index 1, game mode index 1).
    vals.update({'xp': str(PREVIOUS_XP + sum(XP_EARNED.values())), 'previousxp': str(PREVIOUS_XP), 'gen': '0',
                 'savedscoreboarddata.map': '1', 'savedscoreboarddata.gamemode': '1',
                 'savedscoreboarddata.playerteam': '0', 'savedscoreboarddata.scoreimc': '250',
                 'savedscoreboarddata.scoremcor': '180', 'var counter': '1', 'previouslyinitialized': None})
    for team, key in ((0, 'imc'), (1, 'mcor')):
        rows = [p for p in sorted(PLAYERS.items()) if p[1][1] == team]
        vals['savedscoreboarddata.numplayers' + key] = str(len(rows))
        for i, (index, (pname, _, level)) in enumerate(rows):
            row = 'savedscoreboarddata.players%s[%d].' % (key, i)
            kills = rnd.randint(2, 12)
            vals.update({row + 'name': pname + ' (' + pname + ')', row + 'xuid': str(2533274800000000 + index),
                         row + 'level': str(level), row + 'gen': '0',
                         row + 'score_assault': str(rnd.randint(50, 400)), row + 'score_defense': str(rnd.randint(0, 200)),
                         row + 'score_kills': str(kills), row + 'score_deaths': str(rnd.randint(1, 9)),
                         row + 'score_titankills': str(rnd.randint(0, 3)), row + 'score_npckills': str(rnd.randint(0, 20)),
                         row + 'score_assists': str(rnd.randint(0, 6))})
    # Challenges: the first five moved up this match (two of them finish their first tier), the rest stood still.
    for i, leaf in enumerate(challenges):
        tiers = leaf.get('teirs') or [10]
        first = float(tiers[0])
        if i < 5:
            prev, cur = (first * 0.8, first * 1.2) if i < 2 else (first * 0.2, first * 0.6)
        else:
            prev = cur = first * rnd.randint(0, 3) / 4
        key = 'challenges[%s].' % leaf['challengeVarId']
        vals[key + 'progress'] = '%g' % round(cur, 2)
        vals[key + 'previousprogress'] = '%g' % round(prev, 2)
    for i, card in enumerate(cards):
        vals['persdata_historyburncards[%s].collected' % card['dataId']] = '1' if i % 2 == 0 else '0'
    return vals


def msg(messageType, **fields):
    d = {'messageType': messageType}
    d.update(fields)
    return json.dumps(d, separators=(',', ':'))


def heartbeat(state, level='', next_level='', team='imc', player_class='pilot', alive='1', round_left=None,
              lobby_left=None, hardpoints=None):
    props = {'team': team, 'gameMode': 'cp'} if team else {}
    gsp = {'playerClass': player_class, 'isAlive': alive, 'nextLevel': next_level}
    for hp, (st, owner, capping) in zip('abc', hardpoints or [('neutral', '', '')] * 3):
        gsp.update({'hardpoint_%s_state' % hp: st, 'hardpoint_%s_team' % hp: owner, 'hardpoint_%s_cappingteam' % hp: capping})
    countdowns = {}
    if round_left is not None:
        countdowns['round'] = str(round_left)
    if lobby_left is not None:
        countdowns['lobby'] = str(lobby_left)
    return msg('HeartBeat', gameState=state, gameType='classic', levelName=level, language='English',
               globalProperties=props, gameStateProperties=gsp, countdowns=countdowns)


def event(name, arg0=None):
    return msg('Event', eventName=name, arg0=arg0) if arg0 else msg('Event', eventName=name)


def map_data(step):
    # Positions are world units * 100 (mp_relic spans -4096..4096), headings in degrees.
    def at(x, y):
        return [(x + step * 90) * 100, (y - step * 60) * 100]
    players = {str(i): at(-3000 + 700 * i, 2000 - 500 * i) + [(40 * i + 15 * step) % 360] for i in PLAYERS}
    return [msg('PlayerMapData', players=players),
            msg('TitanMapData', titans={'1': at(-2500, 1500) + [90], '4': at(1800, -900) + [270]}),
            msg('FriendlyAIMapData', ais={'11': at(-1200, 600) + [0], '12': at(-1100, 900) + [1]},
                titans={'1001': at(-2000, 400) + [45, 0]}),
            msg('HostileAIMapData', ais={'21': at(1500, -300) + [1], '22': at(1700, -500) + [0]},
                titans={'2001': at(2200, -1200) + [200, 1]}),
            msg('MiscMapData', flags={'0': at(-3500, 3000) + [0], '1': at(3500, -3000) + [1]},
                turrets={'0': at(-400, 200) + [90, 0]}, dropships={'0': at(3000, 2500) + [180, 1]})]


def main():
    out_path = sys.argv[1] if len(sys.argv) > 1 else os.path.join(HERE, 'session.jsonl')
    fixed = fixed_names()
    challenges = list(challenge_leaves(load_json('Challenges', 'challenges')))
    cards = (load_json('UniverseJsonData', 'burn_cards') or {}).get('burn_cards', [])
    vals = baseline_values(fixed, challenges, cards)
    names = list(vals)
    if len(names) != EXPECTED:
        sys.stderr.write('make_session: WARNING: baseline has %d names (%d fixed, %d challenge, %d burn-card), the app '
                         'expects %d; add challenges/burn cards and re-run\n'
                         % (len(names), len(fixed), 2 * len(challenges), len(cards), EXPECTED))
    roster = {str(i): [n, t, PREVIOUS_XP if i == ME else 1200 * lvl, lvl, 0, 0, 0] for i, (n, t, lvl) in PLAYERS.items()}
    hp_start = [('neutral', '', '')] * 3
    hp_fight = [('captured', '2', ''), ('capping', '', '3'), ('captured', '3', '')]
    hp_won = [('captured', '2', ''), ('captured', '2', ''), ('capping', '3', '2')]
    L = ['# Sample session for console.py (written by make_session.py; re-run it after changing the data).',
         '# One JSON message per line; "sleep <seconds>" pauses; console.py repeats the last HeartBeat every second.',
         'sleep 1', heartbeat('MainMenu', team=None, alive='0'), 'sleep 2',
         '# Lobby: roster, names, then the countdown to the next level.',
         msg('PlayerDataReset'), heartbeat('Lobby', level='mp_lobby', alive='0'),
         msg('GameData', playerIndex=ME, controls=[1, 0, 0], connectedPlayers=roster),
         msg('PlayerData', players=[[str(i), n] for i, (n, t, lvl) in sorted(PLAYERS.items())]), 'sleep 1']
    for left in (10, 8, 6, 4, 2):
        L += [heartbeat('Lobby', level='mp_lobby', next_level='mp_relic', alive='0', lobby_left=left), 'sleep 2']
    L += ['# Loading the map, then playing capture the point.',
          heartbeat('Loading', level='mp_relic', alive='0'), msg('Activate'), 'sleep 3',
          heartbeat('Playing', level='mp_relic', round_left=600, hardpoints=hp_start),
          msg('GameData', playerIndex=ME, controls=[1, 0, 0], connectedPlayers=roster), 'sleep 2']
    for step in range(3):
        L += [heartbeat('Playing', level='mp_relic', round_left=598 - 2 * step, hardpoints=hp_fight)] + map_data(step) + ['sleep 2']
    roster[str(ME)][6] = 1
    L += ['# Into the titan and out again.',
          event('titanEmbark', 'atlas'), msg('GameData', playerIndex=ME, controls=[1, 0, 0], connectedPlayers=roster),
          'sleep 2', event('playerClassChange', 'atlas'),
          heartbeat('Playing', level='mp_relic', player_class='atlas', round_left=590, hardpoints=hp_fight)] + map_data(3) + ['sleep 3']
    roster[str(ME)][6] = 0
    L += [event('titanDisembark'), msg('GameData', playerIndex=ME, controls=[1, 0, 0], connectedPlayers=roster),
          'sleep 2', event('playerClassChange', 'pilot'),
          heartbeat('Playing', level='mp_relic', round_left=585, hardpoints=hp_fight)] + map_data(4) + ['sleep 2',
          '# Killed, then back in.',
          event('playerDead'), heartbeat('Playing', level='mp_relic', alive='0', round_left=583, hardpoints=hp_fight), 'sleep 3',
          event('playerAlive'), heartbeat('Playing', level='mp_relic', round_left=580, hardpoints=hp_won)] + map_data(5) + ['sleep 2',
          '# The match ends: results, then the console sends the player\'s persistent data.',
          event('RoundVictory'), heartbeat('Playing', level='mp_relic', round_left=0, hardpoints=hp_won), 'sleep 3',
          event('MatchVictory'), 'sleep 3', msg('PersistentDataBaselineStart')]
    for i in range(0, len(names), 200):
        L.append(msg('PersistentDataBaselineVars', vars=[[str(j), names[j]] + ([vals[names[j]]] if vals[names[j]] is not None else [])
                                                         for j in range(i, min(i + 200, len(names)))]))
    index = {n: str(j) for j, n in enumerate(names)}
    card = 'persdata_historyburncards[%s].collected' % cards[1]['dataId'] if len(cards) > 1 else 'gen'
    L += [msg('PersistentDataBaselineFinish'), 'sleep 1', event('GameSummary'),
          heartbeat('PostGame', level='mp_relic', alive='0', hardpoints=hp_won), 'sleep 2',
          '# A burn card picked up after the match.',
          msg('PersistentDataDeltaVars', vars=[[index[card], '1'],
                                               [index['miscstats.burncardsearned'], str(int(vals['miscstats.burncardsearned']) + 1)]]),
          'sleep 1', heartbeat('PostGame', level='mp_relic', alive='0', hardpoints=hp_won)]
    with open(out_path, 'w') as f:
        f.write('\n'.join(L) + '\n')
    print('make_session: wrote %s (%d baseline names, %d expected)' % (out_path, len(names), EXPECTED))


if __name__ == '__main__':
    main()
