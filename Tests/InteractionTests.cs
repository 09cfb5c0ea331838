using System;
using System.Linq;
using CraftCards.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CraftCards.Tests
{
    public class InteractionTests : SceneTest
    {
        public InteractionTests() : base("hand") => Run("draw", "draw", "draw", "wait 1");

        [Fact]
        public void Pointer_enter_lifts_scales_and_pops_the_card_to_the_front_and_exit_ends_it_after_a_delay()
        {
            var card = Cards[0];
            Run("enter 1", "wait 0.5");

            Assert.True(card.IsHovering);
            Assert.Equal(20, card.GetCurrentSortingOrder());
            Assert.Equal(card.transform.parent.childCount - 1, card.transform.GetSiblingIndex());
            Assert.Equal(1.2f, card.VisualTarget.localScale.x, 2);
            Assert.Equal(50f, card.VisualTarget.localPosition.magnitude, 0);
            Assert.Equal(1.15f, Part(card, "Top").localScale.x, 2);

            Run("exit 1", "wait 0.05");
            Assert.True(card.IsHovering);
            Run("wait 0.6");
            Assert.False(card.IsHovering);
            Assert.Equal(10, card.GetCurrentSortingOrder());
            Assert.Equal(1f, Part(card, "Top").localScale.x, 2);
        }

        [Fact]
        public void One_card_hovers_at_a_time_none_while_another_is_dragged_and_element_colours_tint_the_containers()
        {
            Run("enter 1", "enter 2");
            Assert.False(Cards[0].IsHovering);
            Assert.True(Cards[1].IsHovering);

            Run("drag 3 960 700", "enter 1");
            Assert.False(Cards[0].IsHovering);

            Run("colors 1 FF0000 00FF00");
            Assert.Equal(new Color(1f, 0f, 0f), Part(Cards[0], "TopBackground").GetComponent<Image>().color);
            Assert.Equal(new Color(0f, 1f, 0f), Part(Cards[0], "MiddleBackground").GetComponent<Image>().color);
        }

        [Fact]
        public void A_dragged_card_follows_the_pointer_on_top_and_returns_to_the_hand_on_release()
        {
            var card = Cards[0];
            Run("drag 1 900 700");
            Assert.True(Mathf.Abs(card.VisualTarget.up.x) > 0.02f);
            Run("wait 0.5");

            Assert.True(card.IsDragging);
            Assert.Equal(40, card.GetCurrentSortingOrder());
            Assert.False(card.GetCanvasGroup().blocksRaycasts);
            Assert.Equal(900f, card.transform.position.x, 0);
            Assert.Equal(700f, card.transform.position.y, 0);

            Run("release", "wait 1");
            Assert.Contains("OnCardDragEnded", Output);
            Assert.False(card.IsDragging);
            Assert.True(card.GetCanvasGroup().blocksRaycasts);
            Assert.Equal(10, card.GetCurrentSortingOrder());
            Assert.True(card.transform.position.y < 200f);

            Run("drag 1 900 700");
            card.SetDraggable(false);
            Run("release");
            Assert.False(card.IsDragging);
            Assert.True(card.GetCanvasGroup().blocksRaycasts);
        }

        [Fact]
        public void Drag_context_tilts_or_pulses_the_card_and_absorb_shrinks_it_into_the_isolation_parent()
        {
            var card = Cards[0];
            var visual = card.VisualTarget;
            Run("drag 1 900 600", "context 1 slot", "wait 0.3");
            Assert.Equal(0.85f * 1.05f, visual.localScale.x, 3);
            Assert.Equal(Mathf.Sin(22.5f * Mathf.Deg2Rad), visual.localRotation.x, 3);

            Run("context 1 merge", "wait 0.4");
            Assert.Equal(0.85f * 1.15f, visual.localScale.x, 2);
            Assert.True(Part(card, "Glow").gameObject.activeSelf);
            Run("wait 0.4");
            Assert.Equal(0.85f * 1.05f, visual.localScale.x, 2);

            Run("absorb 1 900 700", "wait 0.6");
            Assert.Contains("absorbed", Output);
            Assert.Equal(0f, visual.localScale.x);
            Assert.Equal("DragLayer", card.transform.parent.name);
        }

        [Fact]
        public void A_click_fires_OnCardClicked_and_plays_the_selection_pop()
        {
            var card = Cards[0];
            Run("click 1", "wait 0.07");
            Assert.Contains("OnCardClicked", Output);
            Assert.True(card.VisualTarget.localScale.x > 1.1f);
            Assert.Equal(30, card.GetCurrentSortingOrder());

            Run("wait 0.5");
            Assert.Equal(1f, card.VisualTarget.localScale.x, 2);
            Assert.Equal(10, card.GetCurrentSortingOrder());
        }

        [Fact]
        public void Gamepad_select_hovers_deselect_unhovers_submit_selects_and_cancel_returns_a_dragged_card()
        {
            var cards = Cards;
            Run("pad 1 select");
            Assert.True(cards[0].IsHovering);
            Run("pad 1 deselect");
            Assert.False(cards[0].IsHovering);
            Run("pad 1 submit");
            Assert.Contains("OnCardClicked", Output);

            Run("wait 0.5", "drag 2 900 600", "pad 2 cancel");
            Assert.False(cards[1].IsDragging);
            Assert.True(cards[1].GetCanvasGroup().blocksRaycasts);
        }

        [Fact]
        public void A_card_dropped_on_the_board_stays_there_and_one_dropped_on_the_graveyard_is_destroyed()
        {
            var parked = Cards[0];
            var burnt = Cards[1];
            Run("drag 1 960 700", "drop Board", "wait 1");
            Assert.Contains("OnCardDropped Board", Output);
            Assert.Equal("Board", parked.transform.parent.name);
            Assert.Equal(740f, parked.transform.position.y, 0);
            Assert.Equal(new[] { 509f, 1411f }, new[] { burnt, Cards[2] }.Select(c => MathF.Round(c.transform.position.x)).OrderBy(x => x));

            Run("drag 2 1700 700", "drop Graveyard");
            Assert.Contains("OnCardDropped Graveyard", Output);
            Run("wait 0.1");
            Assert.True(burnt == null);
        }

        [Fact]
        public void Pause_drops_cards_to_base_order_ends_hover_and_drag_and_ignores_input_until_unpaused()
        {
            var cards = Cards;
            Run("enter 1", "drag 2 900 600", "pause on");
            Assert.All(cards, c => Assert.False(c.IsHovering || c.IsDragging));
            Assert.All(cards, c => Assert.Equal(10, c.GetCurrentSortingOrder()));

            Run("enter 1", "click 1", "wait 0.2");
            Assert.False(cards[0].IsHovering);
            Assert.DoesNotContain("OnCardClicked", Output);

            Run("pause off", "enter 1");
            Assert.True(cards[0].IsHovering);
        }

        [Fact]
        public void A_card_at_rest_breathes_and_floats_and_stops_while_hovered()
        {
            var inner = Part(Cards[0], "Inner");
            float most = 0f;
            for (int i = 0; i < 80; i++)
            {
                EngineLoop.Step(Scenes.Frame);
                most = Mathf.Max(most, inner.localScale.x);
            }
            Assert.Equal(1.02f, most, 3);
            Assert.True(inner.localPosition.y > 1f);

            Run("enter 1", "wait 0.5");
            Assert.Equal(1f, inner.localScale.x, 3);
            Assert.Equal(0f, inner.localPosition.y, 2);

            Run("exit 1", "wait 1");
            Assert.True(inner.localScale.x > 1.005f);
        }
    }
}
