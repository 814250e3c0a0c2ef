<?xml version="1.0" encoding="utf-8"?>
<!-- The blog roll's default display: one block per post, with the parts that the settings switch on. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:settings="Settings" exclude-result-prefixes="settings">
  <xsl:output method="html" indent="no" />
  <xsl:param name="ShowCategory" select="false()" />
  <xsl:param name="ShowPicture" select="false()" />
  <xsl:param name="PictureSize" select="62" />
  <xsl:param name="ShowSummary" select="false()" />
  <xsl:param name="UniqueId" />
  <xsl:template match="/documentelement">
    <div class="BlogRoll" id="BlogRoll_{$UniqueId}">
      <xsl:if test="not(result)">
        <div class="BlogRollEmpty"><xsl:value-of select="settings:GetLocalizedString('BlogRoll_msg_NoBlogsToDisplay')" /></div>
      </xsl:if>
      <xsl:apply-templates select="result" />
    </div>
  </xsl:template>
  <xsl:template match="result">
    <div class="BlogRollPost">
      <xsl:if test="$ShowPicture and string(Picture)">
        <img class="BlogRollPicture" src="{Picture}" width="{$PictureSize}" height="{$PictureSize}" alt="{author}" />
      </xsl:if>
      <a class="BlogRollTitle" href="{path}"><xsl:value-of select="title" /></a>
      <div class="BlogRollByline">
        <a href="{MySiteUrl}"><xsl:value-of select="author" /></a> | <xsl:value-of select="publisheddate" /> | <xsl:value-of select="numcomments" /> comments
      </div>
      <xsl:if test="$ShowCategory and string(postcategory)">
        <div class="BlogRollCategory"><xsl:value-of select="postcategory" /></div>
      </xsl:if>
      <xsl:if test="$ShowSummary">
        <div class="BlogRollSummary"><xsl:value-of select="body" /></div>
      </xsl:if>
    </div>
  </xsl:template>
</xsl:stylesheet>
