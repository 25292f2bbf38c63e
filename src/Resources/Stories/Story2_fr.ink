// Story2 in French (see Story2_en.ink).
=== Intro ===
@FadeOut 0
@!PlayBGM Suspicious
@Init Chef ChefLocation Right
@Init NPC_Critic Door Left
@FadeIn 1
Un inconnu en long manteau entre. #narration
NPC_Critic: Voici donc le restaurant dont tout le monde parle.
@!Emote Chef Surprised
@SetMainActor Chef
Chef: Bienvenue ! Une table pour une personne ?
* [`Oui`]
    NPC_Critic: Oui. Et je surveillerai chacun de vos gestes. #critic
* [`Menu`]
    NPC_Critic: Je l'ai déjà lu. Deux fois. #critic
- @UnsetMainActor
@FadeOut 1
-> END

=== Setup ===
@Init Chef ChefLocation Right
@!PlayBGM /Gameplay/RestaurantJapanese
-> END

=== Quest ===
= Q1_before
@Init NPC_Critic Door Left
NPC_Critic: Servez ma commande vite et j'écrirai une bonne critique. #quest
-> END
= Q1
NPC_Critic: Pas mal du tout. Cinq étoiles ! #quest
@!Emote NPC_Critic Happy
-> END

=== Outro ===
@!StopBGM
@Init Chef ChefLocation Right
@Init NPC_Critic Door Left
NPC_Critic: Soupe chaude, service rapide.
Chef: Alors... combien d'étoiles ?
NPC_Critic: Lisez le journal demain.
@Wait 0.5
@FadeOut 1
-> END
